/*
 * Strips runtime-injection environment variables from the current process and pins the PowerShell
 * module path.
 */
using System;
using System.Collections.Generic;
using System.IO;
/// <summary>
/// Names are collected first and removed afterwards. Prefix matching ignores case. PSModulePath is
/// reset to the system Modules folder.
/// </summary>
public static class PikinajaProcessEnvironment{private static readonly string[] BlockedPrefixes=new string[]{"COR_","CORECLR_","COMPLUS_","APPDOMAIN_MANAGER_","DOTNET_STARTUP_HOOKS"};public static void Harden(){var names=new List<string>();foreach(object key in Environment.GetEnvironmentVariables().Keys)names.Add(Convert.ToString(key)??string.Empty);foreach(var name in names)foreach(var prefix in BlockedPrefixes)if(name.StartsWith(prefix,StringComparison.OrdinalIgnoreCase)){Environment.SetEnvironmentVariable(name,null);break;}Environment.SetEnvironmentVariable("PSModulePath",Path.Combine(Environment.SystemDirectory,"WindowsPowerShell\\v1.0\\Modules"));}}

/*
 * Example program that runs each job of the library: resolve a setting, harden the process
 * environment, or scan an update script's output read from standard input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Pikinaja.Windows;
/// <summary>
/// resolve and scan --prep print failures on stderr and exit 1; unknown commands exit 2. scan
/// writes FILE before it reads the preparation value.
/// </summary>
static class Program{static int Main(string[] args){try{if(args.Length==3&&args[0]=="resolve"){Console.WriteLine(PikinajaConfigurationAliases.Resolve(args[1],args[2]));return 0;}if(args.Length==1&&args[0]=="harden"){PikinajaProcessEnvironment.Harden();var lines=new List<string>();foreach(DictionaryEntry entry in Environment.GetEnvironmentVariables())lines.Add(entry.Key+"="+entry.Value);lines.Sort(StringComparer.Ordinal);foreach(var line in lines)Console.WriteLine(line);return 0;}bool prep=args.Length>1&&args[1]=="--prep";int next=prep?2:1;if(args.Length>0&&args[0]=="scan"&&args.Length<=next+1)return Scan(prep,args.Length>next?args[next]:null);}catch(Exception error)when(error is ArgumentException||error is InvalidOperationException){Console.Error.WriteLine(error.Message);return 1;}Console.Error.WriteLine("usage: resolve CANONICAL LEGACY | harden | scan [--prep] [FILE]");return 2;}
static int Scan(bool prep,string? file){var diagnostics=new PikinajaDirectUpdateDiagnostics(Console.OpenStandardInput(),prep);diagnostics.Completion.Wait();Console.WriteLine(diagnostics.Summary());Console.WriteLine("install="+diagnostics.InstallRequested+" cleanup="+diagnostics.CleanupBound);if(file!=null)using(var output=File.Create(file))diagnostics.WriteTo(output);if(!prep)return 0;try{Console.WriteLine("prep="+diagnostics.PreparationResult());return 0;}catch(IOException error){Console.Error.WriteLine(error.Message);return 1;}}}

/*
 * Tests hardening the process environment: blocked prefixes in any case are removed, look-alikes
 * stay and PSModulePath is pinned.
 */
using System;
using System.IO;
using Xunit;
/// <summary>
/// These tests change the real process environment, and the values they set stay after each test.
/// </summary>
public class PikinajaProcessEnvironmentTests{
/// <summary>
/// COR_PROFILER must be removed, not emptied, since the check expects null. PSModulePath is
/// replaced by the path under the system directory whatever it held before.
/// </summary>
[Fact]public void HardenRemovesProfilerAndPinsModulePath(){Environment.SetEnvironmentVariable("COR_PROFILER","x");Environment.SetEnvironmentVariable("PSModulePath","elsewhere");PikinajaProcessEnvironment.Harden();Assert.Null(Environment.GetEnvironmentVariable("COR_PROFILER"));Assert.Equal(Path.Combine(Environment.SystemDirectory,"WindowsPowerShell\\v1.0\\Modules"),Environment.GetEnvironmentVariable("PSModulePath"));}
/// <summary>
/// DOTNET_STARTUP_HOOKS_T shows that matching is by prefix. DOTNET_OTHER stays, so DOTNET_ alone is
/// not blocked, and X_COR_Y stays because the match must start at the first character.
/// </summary>
[Fact]public void HardenMatchesEachPrefixInAnyCaseOnly(){var names=new[]{"COR_ENABLE_PROFILING","cor_enable_profiling","CORECLR_PROFILER","coreclr_profiler","COMPLUS_X","complus_x","APPDOMAIN_MANAGER_TYPE","appdomain_manager_type","DOTNET_STARTUP_HOOKS_T","dotnet_startup_hooks"};foreach(var name in names)Environment.SetEnvironmentVariable(name,"1");Environment.SetEnvironmentVariable("DOTNET_OTHER","1");Environment.SetEnvironmentVariable("X_COR_Y","1");PikinajaProcessEnvironment.Harden();foreach(var name in names)Assert.Null(Environment.GetEnvironmentVariable(name));Assert.Equal("1",Environment.GetEnvironmentVariable("DOTNET_OTHER"));Assert.Equal("1",Environment.GetEnvironmentVariable("X_COR_Y"));}}

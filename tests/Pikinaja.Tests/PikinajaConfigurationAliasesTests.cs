/*
 * Tests resolving a setting from its canonical or legacy variable. Each test uses its own names,
 * as tests run in parallel.
 */
using System;
using Xunit;
public class PikinajaConfigurationAliasesTests{static void Set(string name,string value){Environment.SetEnvironmentVariable(name,value);}
[Fact]public void ResolvesTheCanonicalValue(){Set("PIKINAJA_T1","a");Assert.Equal("a",PikinajaConfigurationAliases.Resolve("PIKINAJA_T1","PARKSAFE_T1"));}
/// <summary>
/// Canonical only, legacy only, both equal, neither, and whitespace-only values.
/// </summary>
[Fact]public void FallsBackToLegacyThenEmpty(){Set("PARKSAFE_T2","b");Assert.Equal("b",PikinajaConfigurationAliases.Resolve("PIKINAJA_T2","PARKSAFE_T2"));Set("PIKINAJA_T3","c");Set("PARKSAFE_T3","c");Assert.Equal("c",PikinajaConfigurationAliases.Resolve("PIKINAJA_T3","PARKSAFE_T3"));Assert.Equal("",PikinajaConfigurationAliases.Resolve("PIKINAJA_T4","PARKSAFE_T4"));Set("PIKINAJA_T5"," ");Set("PARKSAFE_T5","\t");Assert.Equal("",PikinajaConfigurationAliases.Resolve("PIKINAJA_T5","PARKSAFE_T5"));Set("PIKINAJA_T6"," ");Set("PARKSAFE_T6","d");Assert.Equal("d",PikinajaConfigurationAliases.Resolve("PIKINAJA_T6","PARKSAFE_T6"));}
[Fact]public void RejectsDifferingValuesAndMissingPrefixes(){Set("PIKINAJA_T7","a");Set("PARKSAFE_T7","b");Assert.Throws<InvalidOperationException>(()=>PikinajaConfigurationAliases.Resolve("PIKINAJA_T7","PARKSAFE_T7"));Assert.Throws<ArgumentException>(()=>PikinajaConfigurationAliases.Resolve("T8","PARKSAFE_T8"));Assert.Throws<ArgumentException>(()=>PikinajaConfigurationAliases.Resolve("PIKINAJA_T8","T8"));Assert.Throws<ArgumentException>(()=>PikinajaConfigurationAliases.Resolve("pikinaja_T8","PARKSAFE_T8"));}}

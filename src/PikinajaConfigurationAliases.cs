/*
 * Reads a setting from its current environment variable or from its legacy variable. The call
 * fails when the two disagree.
 */
using System;
/// <summary>
/// Both names must carry their prefixes. Whitespace-only values count as unset. Differing values
/// throw, while equal values return the canonical one, and an empty string means neither is set.
/// </summary>
public static class PikinajaConfigurationAliases{public static string Resolve(string canonicalName,string legacyName){if(string.IsNullOrWhiteSpace(canonicalName)||!canonicalName.StartsWith("PIKINAJA_",StringComparison.Ordinal))throw new ArgumentException("Der kanonische Variablenname muss mit PIKINAJA_ beginnen.","canonicalName");if(string.IsNullOrWhiteSpace(legacyName)||!legacyName.StartsWith("PARKSAFE_",StringComparison.Ordinal))throw new ArgumentException("Der Legacy-Variablenname muss mit PARKSAFE_ beginnen.","legacyName");string canonical=Environment.GetEnvironmentVariable(canonicalName)??string.Empty;string legacy=Environment.GetEnvironmentVariable(legacyName)??string.Empty;bool hasCanonical=!string.IsNullOrWhiteSpace(canonical);bool hasLegacy=!string.IsNullOrWhiteSpace(legacy);if(hasCanonical&&hasLegacy&&!string.Equals(canonical,legacy,StringComparison.Ordinal))throw new InvalidOperationException("Widerspruechliche Konfiguration: "+canonicalName+" und "+legacyName+" sind beide gesetzt.");return hasCanonical?canonical:(hasLegacy?legacy:string.Empty);}}

using System;

/// <summary>
/// An attribute to designate which variables
/// are localizable for the utility that finds
/// strings to localize.
/// </summary>
public class Localizable : Attribute {}

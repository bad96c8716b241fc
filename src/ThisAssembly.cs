#pragma warning disable 1591
#pragma warning disable 1570

internal static class ThisAssembly
{
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "1.0.2.45901";
    internal const string AssemblyInformationalVersion = "1.0.2-preview+4db3010004";
    internal const string AssemblyName = "Plugin";
    internal const string AssemblyVersion = "1.0.0.0";
    internal const string GitCommitId = "4db30100041211204d9bbc74487c9655ca10ae3c";
    /// <summary>
    /// This is static readonly rather than const because C# does not allow a DateTime constant. It
    /// is built from a UTC tick count.
    /// </summary>
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(638110030110000000L, System.DateTimeKind.Utc);
    internal const bool IsPrerelease = true;
    internal const bool IsPublicRelease = false;
    internal const string RootNamespace = "Plugin";
}

#pragma warning restore 1591
#pragma warning restore 1570

namespace ValriVik.SDKCommon.Common
{
    /// <summary>
    /// The actions that a shortcut or a double clap can run.
    /// </summary>
    public enum WorkKeyModeEnum
    {
        virtuallang,
        talklang,
        upperlowerlang,
        reverselang,
        websearchlang,
        webtranslatelang,
        qrcodelang,
        snippetSavelang,
        snippetLoadlang
    }
}

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// The technical logos a synopsis can show, one per technical information field.
    /// </summary>
    public enum LogoType
    {
        VideoAspectRatio,
        AudioCodec,
        AudioChannels,
        Container,
        VideoCodec,
        VideoColorDepth,
        VideoFramerate,
        VideoResolutionHDR,
        VideoResolution,
        HDR
    }
}

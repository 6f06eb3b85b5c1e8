/*
 * Menu layout properties: nineteen members numbered implicitly from 0 to 18. Inserting a member
 * mid-list shifts the numbers of all members after it.
 */
namespace Assets.Scripts.Business
{
    public enum MenuSettingsPropertyEnum
    {
        ButtonSize,
        TextureSize,
        ZoomRange,
        MirrorEffectColor,
        MirrorEffectHeight,
        SelectionBorderPosition,
        ForceTitleVisible,
        SelectionBorderMarginTRBL,
        ColsAndRows,
        AlignmentHV,
        PaddingTRBL,
        MarginTRBL,
        InnerLine,
        ButtonHorizontalMargin,
        VerticalAlignment,
        ButtonsOffsets,
        EulerCameraAngles,
        EulerButtonAngles,
        XSpacing
    }
}

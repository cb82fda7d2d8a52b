namespace Quicker.Settings.Code
{
    /// <summary>
    /// The pages of the settings window.
    /// </summary>
    public enum SettingPageId
    {
        BasicInfo,
        ShowPopup,
        CircleMenu,
        ContextMenu,
        Search,
        BlockList,
        KeyTrigger,
        PanelWindow,
    }
}

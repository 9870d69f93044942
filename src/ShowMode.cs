/*
 * How a panel is shown among the others (flags). UIChain reads them when it orders, hides and
 * gives input to panels.
 */
[System.Flags]
public enum ShowMode
{
    None = 0,
    /// <summary>Shown among the others by depth.</summary>
    Normal = 1,
    /// <summary>A dialog that starts without input.</summary>
    Modal = 2,
    /// <summary>A window whose root takes every touch, so nothing below it gets one.</summary>
    ModalWindow = 4,
    /// <summary>Full screen: the panels below it are not shown while it is.</summary>
    ClearShowOthers = 8,
    /// <summary>Stays shown when a panel above clears the others.</summary>
    SolidAndHideOthers = 16,
    /// <summary>Above every panel without this flag.</summary>
    TopLayer = 32,
    /// <summary>Not closed by the back key.</summary>
    CantClose = 64,
}

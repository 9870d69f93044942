/*
 * Handler of a system key press.
 */
public delegate void SysKeyHandler(SysKeyInfo info);

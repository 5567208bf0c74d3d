namespace ControllerApp.Controls
{
    /// <summary>
    /// What a GridRow shows on its right: the arrow (Default), a view (Content), or a view that
    /// stays tappable (TapContent).
    /// </summary>
    public enum GridRowContent
    {
        Default,
        Content,
        TapContent
    }
}

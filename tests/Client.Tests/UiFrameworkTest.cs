namespace ClientTests;

using mygui2;
using UnityEngine;
using Xunit;

/// <summary>
/// The UI framework: a logic's child that loads its own content, and the text helpers on a text
/// owner that is not a Text.
/// </summary>
[Collection("PlayerLoop")]
public class UiFrameworkTest
{
    class Part : UILogic { }

    class Holder : UILogic
    {
        public void BindTo(GameObject go) { Bind1(go); }
        public void AddPart(string go_id, string res_id) { AddChild<Part>(go_id, res_id); }
    }

    [Fact]
    public void ChildWithItsOwnContentStartsHidden()
    {
        var go = new GameObject("holder");
        var slot = new GameObject("slot");
        slot.transform.SetParent(go.transform, false);
        var holder = new Holder();
        holder.AddPart("slot", "Panels/notice_alert.prefab");
        holder.BindTo(go);
        Assert.False(slot.activeSelf);
    }

    [Fact]
    public void TextHelpersColourAnArtText()
    {
        var go = new GameObject("art");
        var art = go.AddComponent<ArtText>();
        var red = new Color(1f, 0f, 0f, 1f);
        go.SetTextAndColor("12", red);
        Assert.Equal("12", art.text);
        Assert.Equal(red, art.color);
        go.SetTextAndStyle("34", TextStyleId.Title);
        Assert.Equal("34", art.text);
        Assert.Equal(TextStyleUtils.GetColor(TextStyleId.Title), art.color);
    }
}

/*
 * Shows a vector logo with a selection highlight and identifies the logo by its asset name. When
 * pressed, it plays a select sound and sends logoButtonWasSelected up the hierarchy with itself as
 * the argument.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class SelectableLogo : MonoBehaviour
{
    public SVGImage logoImage;
    public SVGImage selectionImage;

    public void changeLogo(SVGAsset asset)
    {
        logoImage.vectorGraphics = asset;
    }

    public void setSelected(bool isSelected)
    {
        selectionImage.gameObject.SetActive(isSelected);
    }

    public string logoName()
    {
        return logoImage.vectorGraphics.name;
    }

    public SVGAsset logoAsset()
    {
        return logoImage.vectorGraphics;
    }

    public bool isLogo(string graphicsName)
    {
        // Case is ignored, so a name that differs only in letter case still matches.
        return string.Equals(logoName(), graphicsName, StringComparison.OrdinalIgnoreCase);
    }

    public void logoWasPressed()
    {
        MDebug.LogYellow("logoWasPressed");
        NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_select");
        SendMessageUpwards("logoButtonWasSelected", this);
    }
}

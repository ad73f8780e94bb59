/*
 * Lets the player pick a team logo from LeagueManager's playerLogos. setPanelContext supplies the
 * currently chosen logo name. On the first move-in a pool built from logoTemplate gets one entry
 * per player logo. Every move-in marks the entry that matches the name as selected and shows its
 * graphic in selectedLogo. Picking a logo updates that selection and posts
 * "AssignChosenLogoNotification" with the chosen asset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SVGImporter;
public class LogoSelectorPanel : PanelBuilder
{
    public SelectableLogo logoTemplate;
    public Transform logoParentObject;
    public ToggleGroup logoToggleGroup;
    public SVGImage selectedLogo;
    TypedObjectPool<SelectableLogo> logoPool;
    string selectedLogoName;
    bool hasSetupButtons;
    public void setPanelContext(object theContext)
    {
        var contextObject = theContext as Dictionary<string, object>;
        // A "logo" value that is not a string leaves the name null, so no entry matches.
        this.selectedLogoName = contextObject["logo"] as string;
    }
    public void panelWillMoveIn()
    {
        if(!this.hasSetupButtons)
        {
            this.createButtons();
            this.hasSetupButtons = true;
        }
        
        // The pool is filled only once, so logos are not added again on later move-ins.
        if(this.logoPool == null)
        {
            this.logoPool = new TypedObjectPool<SelectableLogo>(this.logoTemplate, 10);
            for(int i = 0; i < LeagueManager.instance.playerLogos.Length; i ++)
            {
                var newLogo = this.logoPool.nextItem();
                newLogo.changeLogo(LeagueManager.instance.playerLogos[i]);
            }
        }
        this.setSelectedLogo(this.selectedLogoName);
    }
    void setSelectedLogo(string logoGraphicsName)
    {
        this.selectedLogoName = logoGraphicsName;
        // Every entry is updated. If none matches, all are deselected and selectedLogo keeps its
        // previous graphic, and if several match, the last one's asset is shown.
        for(int i = 0; i < this.logoPool.Count; i ++)
        {
            if(this.logoPool[i].isLogo(this.selectedLogoName))
            {
                this.logoPool[i].setSelected(true);
                this.selectedLogo.vectorGraphics = this.logoPool[i].logoAsset();
            }
            else
            {
                this.logoPool[i].setSelected(false);
            }
        }   
    }
    public void logoButtonWasSelected(SelectableLogo theLogo)
    {
        MDebug.LogGreen("LOGO SELECTED!");
        this.setSelectedLogo(theLogo.logoName());
        NotificationServer.instance.postNotification("AssignChosenLogoNotification", theLogo.logoAsset());

    }
}

/*
 * Shows a highlight icon chosen from the highlight's table category, or the assist icon for
 * assists, then starts its entry animation. Show hides the object, swaps the SVG, shows it again,
 * and reads the current clip on animator layer 0 to pick the state to cross-fade into.
 */
using HighlightUtils;
using static TournamentMatch;
using UnityEngine;

public class HighlightIcon : MonoBehaviour {
  public CanvasGroup fade;

  public SVGImporter.SVGImage svgImage;
  
  public SVGImporter.SVGAsset attackIcon;
  public SVGImporter.SVGAsset defenceIcon;
  public SVGImporter.SVGAsset strategyIcon;
  public SVGImporter.SVGAsset assistIcon;

  public Animator animator;

  public void Show(HighlightInstance info) {
    gameObject.SetActive(false);

    // Assists win over every category, because each of the first three branches also needs
    // !info.assist. If no branch matches, the icon from the previous call stays.
    if (info.table.IsAttack() && !info.assist) {
      svgImage.vectorGraphics = attackIcon;
    } else if (info.table.IsDefence() && !info.assist) {
      svgImage.vectorGraphics = defenceIcon;
    } else if (info.table.IsStrategy() && !info.assist) {
      svgImage.vectorGraphics = strategyIcon;
    } else if (info.assist) {
      svgImage.vectorGraphics = assistIcon;
    }
    
    gameObject.SetActive(true);
    

    AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);
    if (clipInfo == null || clipInfo.Length <= 0) {
      return;
    }

    // An icon already spawning or fading out gets the short cross-fade state instead of a full
    // respawn. Any other clip restarts the spawn.
    if (clipInfo[0].clip.name == "HighlightIconSpawn" || clipInfo[0].clip.name == "HighlightIconFadeOut") {
      animator.CrossFade("HighlightIconCrossFade", 0.05f);
    } else {
      animator.CrossFade("HighlightIconSpawn", 0.05f);
    }


  }
}

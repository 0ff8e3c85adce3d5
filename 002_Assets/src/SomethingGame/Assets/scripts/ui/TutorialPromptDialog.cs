/*
 * Fills a tutorial prompt from a template. It translates the title and content, and loads the
 * character sprite only when the template names one.
 */
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.config;

public class TutorialPromptDialog : BaseDialog {

	public Image Character;
	public Text TutorialTitle;
	public Text TutorialText;

	public void Show(TutorialTemplate template)
	{
		if(string.IsNullOrEmpty(template.CharacterSprite) == false)
		{
			ResourceCache.LoadSpriteIntoImage(template.CharacterSprite, this.Character);
		}

		this.TutorialTitle.text = Lang.Tran(template.Title);
		this.TutorialText.text = Lang.Tran(template.Content);
	}
}

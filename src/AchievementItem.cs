/*
 * Sets up one achievement list entry from its 1-based number. Init builds localization keys for
 * the title and description labels and a sprite name from that number. It picks the description
 * key by unlock state, and shows the check sprite only when the achievement is unlocked. Children
 * are found by their object names.
 */
using UnityEngine;

public class AchievementItem : MonoBehaviour 
{
    [SerializeField]
    private UIAtlas _atlas;
	
	private string _numAchievement = string.Empty;

	/// <summary>
	/// achievementNumber is 1-based. For example, 3 gives title key AchievementMenu_Title3, description key
	/// Achievement_03_Title_After_Desc once unlocked, and sprite Achievement_3.
	/// </summary>
	public void Init(int achievementNumber)
	{
		_numAchievement = achievementNumber.ToString();
		
		ULocalizationTag tag;
		
		// The unlock query takes a 0-based index, so achievement 3 checks index 2.
		bool unlocked = Valbezo.UserGameCenter.Instance.IsAchievementUnlocked(achievementNumber - 1);
		
		UILabel[] labels = this.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labels)
		{
			if(label.name == "Label_Title")
			{
				tag = label.GetComponent<UILabelValbezo>();
				tag.KeyLoc = "AchievementMenu_Title" + _numAchievement;
			}
			
			if(label.name == "Label_Desc")
			{
				tag = label.GetComponent<UILabelValbezo>();
				
				if(unlocked)
				{
					tag.KeyLoc = "Achievement_0" + _numAchievement + "_Title_After_Desc";
				}
				else
				{
					tag.KeyLoc = "Achievement_0" + _numAchievement + "_Title_Before_Desc";
				}
			}
		}

        // Sprites are scanned apart from labels. Children not named Sprite_Image or Sprite_Check
        // are left unchanged.
        UISprite[] sprites = this.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if( sprite.name == "Sprite_Image" )
            {
                sprite.atlas = _atlas;
                sprite.spriteName = "Achievement_" + _numAchievement;
            }
			
			// Check mark is shown only for unlocked achievements.
			if(sprite.name == "Sprite_Check")
			{
				sprite.enabled = unlocked;
			}
        }
	}
}

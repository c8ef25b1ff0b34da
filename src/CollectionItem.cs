/*
 * Fills one collection card from CollectionManager data, finding its labels and sprites by
 * GameObject name, and can animate its reward slots. Init sets the localization keys, the count
 * text and the collection sprite. It also records each reward label, reward sprite and lock sprite
 * into slot arrays while hiding them. HandleRewards then reveals one slot per gift.
 * PlayRewardAnimation tweens the reward parents and lock icons in turn, using the slots Init
 * recorded.
 */
using UnityEngine;

public class CollectionItem : MonoBehaviour 
{
    [SerializeField]
    private UIAtlas _atlas;
	
	[SerializeField]
	private GameObject[] _rewardParents;
	
	/// <summary>
	/// The slot arrays have three entries, where index 0 to 2 matches the children suffixed 1 to 3;
	/// HandleRewards expects at most three gifts.
	/// </summary>
	private UILabel[] _nbRewards = new UILabel[3];
	private UISprite[] _rewards = new UISprite[3];
	private UISprite[] _rewardsLock = new UISprite[3];

	public void Init(string name)
	{
		CollectionManager.CollectionInfo CollInfo = CollectionManager.Instance.GetCollectionInfoByName(name);
        UILabel[] labels = this.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
			if(label.name == "Label_Title")
			{
				ULocalizationTag tag = label.GetComponent<UILabelValbezo>();
				tag.KeyLoc = "Title_" + name;
			}
			else
			if(label.name == "Label_SubTitle")
			{
				ULocalizationTag tag = label.GetComponent<UILabelValbezo>();
				tag.KeyLoc = "SubTitle_" + name;
			}
			else
			if(label.name == "Label_Desc")
			{
				ULocalizationTag tag = label.GetComponent<UILabelValbezo>();
				// When nothing is collected yet, the description key gets a "_Hidden" suffix and
				// the collection sprite is drawn black.
				tag.KeyLoc = "Desc_" + name + (CollInfo.CurrentNumber == 0 ? "_Hidden" : string.Empty);
			}
			else
			if(label.name == "Label_NbCalecons")
			{
				// Shows the collected count over the maximum, for example "2 / 5".
				label.text = CollInfo.CurrentNumber.ToString() + " / " + CollInfo.MaxNumber.ToString();
			}
			else
			if(label.name == "Label_NbRewards1")
			{
				label.text = string.Empty;
				_nbRewards[0] = label;
			}
			else
			if(label.name == "Label_NbRewards2")
			{
				label.text = string.Empty;
				_nbRewards[1] = label;
			}
			else
			if(label.name == "Label_NbRewards3")
			{
				label.text = string.Empty;
				_nbRewards[2] = label;
			}
			else
			{

			}
        }

        UISprite[] sprites = this.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if( sprite.name == "Sprite_Collection" )
            {
                sprite.atlas = _atlas;
            	sprite.spriteName = "Boxer_" + name;
				sprite.color = (CollInfo.CurrentNumber == 0) ? Color.black : Color.white ;
            }
			else
			if(sprite.name == "Sprite_Reward3")
			{
				sprite.enabled = false;
				_rewards[2] = sprite;
			}
			else
			if(sprite.name == "Sprite_lock3")
			{
				sprite.enabled = false;
				_rewardsLock[2] = sprite;
			}
			else
			if(sprite.name == "Sprite_Reward2")
			{
				sprite.enabled = false;
				_rewards[1] = sprite;
			}
			else
			if(sprite.name == "Sprite_lock2")
			{
				sprite.enabled = false;
				_rewardsLock[1] = sprite;
			}
			else
			if(sprite.name == "Sprite_Reward1")
			{
				sprite.enabled = false;
				_rewards[0] = sprite;
			}
			else
			if(sprite.name == "Sprite_lock1")
			{
				sprite.enabled = false;
				_rewardsLock[0] = sprite;
			}
			else
			{

			}
        }

		HandleRewards(CollInfo);
	}

	private void HandleRewards(CollectionManager.CollectionInfo info)
	{
		// The lock sprite shows the check icon when the collection is finished and the padlock
		// otherwise; MakePixelPerfect resizes it to the chosen sprite.
		bool isFinished = info.IsFinished;
		
		int index = 0;
		foreach(ItemWinnable winnable in info.Gifts)
		{
			_rewards[index].spriteName = winnable.SpriteName;
			_rewards[index].enabled = true;
			
			_nbRewards[index].text = winnable.Nombre.ToString();
			
			_rewardsLock[index].spriteName = (isFinished) ? "Y_Check" : "Y_Padlock";
			_rewardsLock[index].MakePixelPerfect();
			_rewardsLock[index].enabled = true;
			
			index++;
		}
	}
	
	/// <summary>
	/// Each reward parent bounces from near-zero to full scale over 1 second. One second later, its
	/// lock fades in and shrinks from three times its size, also over 1 second. Parents are
	/// staggered by 1.2 seconds: parent 0 starts at 0 with its lock at 1, parent 1 starts at 1.2
	/// with its lock at 2.2, and parent 2 starts at 2.4 with its lock at 3.4.
	/// </summary>
	public void PlayRewardAnimation()
	{
		Vector3 start = new Vector3(0.01f, 0.01f, 1.0f);

		float duration = 1.0f;
		float delayBetweenParents = 1.2f;
		float delayScale = 0.0f;
		
		float delayItem = 1.0f;
		float durationItem = 1.0f;

		if(_rewardParents != null)
		{
			int index = 0;
			
			TweenScale tweenScale;
			TweenAlpha tweenAlpha;
			
			// _rewardParents maps index for index onto _rewardsLock, so it needs no more entries
			// than the lock slots Init filled. Each call adds new tween components.
			foreach(GameObject go in _rewardParents)
			{
				// Reset item scale
				go.transform.localScale = start;
				tweenScale = go.AddComponent<TweenScale>();
				tweenScale.from = start;
				tweenScale.to = Vector3.one;
				tweenScale.method = UITweener.Method.BounceIn;
				tweenScale.duration = duration;
				tweenScale.delay = delayScale;
				
				// Reset lock scale
				_rewardsLock[index].alpha = 0.0f;
				tweenAlpha = _rewardsLock[index].gameObject.AddComponent<TweenAlpha>();
				tweenAlpha.from = 0.0f;
				tweenAlpha.to = 1.0f;
				tweenAlpha.method = UITweener.Method.Linear;
				tweenAlpha.duration = durationItem;
				tweenAlpha.delay = delayScale + delayItem;
				
				tweenScale = _rewardsLock[index].gameObject.AddComponent<TweenScale>();
				// The lock's current scale is read as the end value, and the start is three times
				// that.
				tweenScale.from = _rewardsLock[index].transform.localScale * 3.0f;
				tweenScale.to = _rewardsLock[index].transform.localScale;
				tweenScale.method = UITweener.Method.BounceIn;
				tweenScale.duration = durationItem;
				tweenScale.delay = delayScale + delayItem;
				
				delayScale = delayScale + delayBetweenParents;
				index++;
			}
		}
	}
}

// Kind of rewarded ad asked of Ads: the offer wall, a rewarded video, or the free-coins rewards check.
namespace Valbezo
{
	public enum ERewardedAdsType
	{
		Offerwall,
		RewardedVideo,
		E_TYPE_WEBVIDEO_FREECOINS,
	}
}

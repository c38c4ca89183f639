using System;

namespace Our
{
	/// <summary>
	/// An ad network the AdsManager plays rewarded ads through. The provider reports the end of
	/// each ad to the given callback and to AdsManager.RaiseOnAdViewingFinished.
	/// </summary>
	public interface IAdServiceProvider
	{
		bool IsSupported { get; }

		void Initialize();
		bool IsReady(string zoneType);
		void Show(string zoneType, Action<DisplayAdResult> OnAdFinished);
	}
}

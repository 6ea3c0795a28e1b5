/*
 * Opens native share sheets through NPBinding: a link post whose URL comes from game settings, and
 * an Instagram post with a promo image. The image is copied from streaming assets into persistent
 * storage, so BetterStreamingAssets must be initialised in Start first.
 */
using System;
using System.IO;
using VoxelBusters.NativePlugins;
using UnityEngine;

public class SocialShare : MonoBehaviour {

	#region Unity Methods

	void Start () {

		BetterStreamingAssets.Initialize();

	}

	#endregion

	#region Public Methods

	internal void PostToFacebook()
	{
		string _facebookPostLink = GlobalController.instance?.gameSettings.facebookPostLink;
		// Throws if the link is null, which includes a missing GlobalController instance, or if it
		// is not an absolute URI.
		Uri _uri = new Uri(_facebookPostLink);

		ShareSheet _shareSheet					= new ShareSheet();
		_shareSheet.URL							= _uri.AbsoluteUri;
		NPBinding.UI.SetPopoverPointAtLastTouchPosition();
		NPBinding.Sharing.ShowView(_shareSheet, null);
	}

	internal void PostOnInstagram()
	{
		string _instagramText = GlobalController.instance?.gameSettings.instagramText;

		string _imagePath = Application.persistentDataPath + "/Promo/Promo.jpg";

		// Copies only when the file is missing, so later calls reuse the copy and never refresh
		// it.
		if(!File.Exists(Application.persistentDataPath + "/Promo/Promo.jpg"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/Promo");
			var imageBytes = BetterStreamingAssets.ReadAllBytes("Promo.jpg");

			File.WriteAllBytes(Application.persistentDataPath + "/Promo/Promo.jpg",imageBytes);
		}

		// Create share sheet
		ShareSheet _shareSheet					= new ShareSheet();
		_shareSheet.Text						= _instagramText;
		_shareSheet.AttachImageAtPath(_imagePath);
		
		// Set popover position for iPad
		NPBinding.UI.SetPopoverPointAtLastTouchPosition();
		
		// Show share sheet
		NPBinding.Sharing.ShowView(_shareSheet, null);
	}


	#endregion
}

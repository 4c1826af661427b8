/*
 * Downloads an image with WWW in a coroutine started on the given MonoBehaviour and hands the
 * result out through callbacks. Callbacks registered before completion run once on success. Later
 * callbacks run at once if the download succeeded and are ignored if it failed. A response whose
 * text starts with an HTML doctype counts as a failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class LoadImageFromUrl
{
	public string url;
	// WWW.texture makes a new texture at each read, so the first one is kept.
	public Texture2D texture { get { if (loadedTexture == null) loadedTexture = wwwData.texture; return loadedTexture; } }

	private WWW wwwData;
	private Texture2D loadedTexture;
	private Action onDownload;
	private bool isDownloadSuccess;
	private bool isDownloadEnded;

	public LoadImageFromUrl(MonoBehaviour monoBehaviour, string mUrl)
    {
		url = mUrl;
        monoBehaviour.StartCoroutine(loadTexture());
    }

	IEnumerator loadTexture()
	{
		wwwData=new WWW(url);

		yield return wwwData;
		isDownloadEnded=true;

		try{
			if(wwwData.isDone && string.IsNullOrEmpty(wwwData.error) && wwwData.text.IndexOf("<!DOCTYPE html>",StringComparison.Ordinal)!=0)
			{
				isDownloadSuccess=true;
				if(onDownload!=null) {
					onDownload();
					// Cleared after running so the queued callbacks fire only once.
					onDownload=null;
				}		
			}		
		}
		catch(Exception){
			if(Debug.isDebugBuild)
				Debug.Log("LoadImageFromUrl: Error loading image");
		}

	}

	public void getTextureOnDownload(Action endDownload)
	{
		// Waits for loadTexture itself, not for the request: a request already done before the
		// coroutine has resumed past its yield is not yet known to have succeeded, so its
		// callback is queued.
		if(isDownloadEnded)
		{
			if (isDownloadSuccess)
			{
				if(endDownload!=null) endDownload();
			}
		}
		else{
			// Callbacks added while the download is running are combined and all run together on
			// success.
			onDownload+=endDownload;
		}
	}

	public void setSpriteImage(Image image)
	{
		getTextureOnDownload(()=>{
			image.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		});
	}

}

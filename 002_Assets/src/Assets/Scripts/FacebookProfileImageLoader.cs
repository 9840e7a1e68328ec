/*
 * Loads profile pictures into FacebookProfileImage objects from three tiers: an in-memory
 * dictionary, PNG files under Application.persistentDataPath plus imageFileLocation, and network
 * downloads. TryLoad answers from the first two tiers or queues the id. Update, which must be
 * called repeatedly, starts coroutines on AdventureFrameworkGrandWizard.Instance for queued ids
 * while fewer than 10 are in flight. The coroutines report back through FileFetchSuccess, which
 * caches and saves the texture, or FileFetchFailed, which caches a shared placeholder, so callers
 * poll TryLoadImage until it returns true.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class FacebookProfileImageLoader : IFacebookProfileImageLoaderCallbacks
{
    /// <summary>
    /// RGB24 has no alpha channel, so every texture built here is opaque.
    /// </summary>
    private const TextureFormat TXFORMAT = TextureFormat.RGB24;
    /// <summary>
    /// Appended to Application.persistentDataPath, so the picture for id 123 is stored as
    /// persistentDataPath + "/tmp/123.png".
    /// </summary>
    public static string imageFileLocation = "/tmp";

    /// <summary>
    /// Ids waiting for a fetch slot, in request order.
    /// </summary>
    private List<string> imageQue = new List<string>();
    /// <summary>
    /// Ids whose download coroutine is running; Update keeps this below 10 when it starts new
    /// fetches.
    /// </summary>
    private List<string> pendingImages = new List<string>();
    /// <summary>
    /// Invitable entries keyed by id, kept until Update dequeues them, because their download needs
    /// the PictureUrl on the object.
    /// </summary>
    private Dictionary<string, FacebookProfileImage> invitableFacebookProfileImages = new Dictionary<string, FacebookProfileImage>();
    /// <summary>
    /// Fetched textures held until they are handed out; TryLoadImage removes an entry once it is
    /// delivered.
    /// </summary>
    private Dictionary<string, Texture2D> cachedImages = new Dictionary<string, Texture2D>();
    private static Texture2D cachedImage;
    /// <summary>
    /// Fallback texture loaded from Resources on first use and shared by every failed fetch.
    /// </summary>
    private static Texture2D squirrlyImage
    {
        get
        {
            if (cachedImage == null)
            {
                cachedImage = Resources.Load("SquirrlyFriendImage") as Texture2D;
            }
            return cachedImage;
        }
    }

    public void PreLoadImage(FacebookProfileImage image)
    {
        TryLoad(image);
    }

    /// <summary>
    /// Unlike PreLoadImage, a successful load removes the memory entry. A downloaded picture is
    /// then served from its saved file next time, while a placeholder, which is never saved, leads
    /// to a new fetch on the next call.
    /// </summary>
    public bool TryLoadImage(FacebookProfileImage image)
    {
        if(TryLoad(image))
        {
            cachedImages.Remove(image.FacebookId);
            return true;
        }

        return false;
    }

    public void Update()
    {
        // Empty ids are dropped without using a slot; each started fetch moves its id from the
        // queue to pendingImages, where it blocks repeat requests until a callback removes it.
        while(pendingImages.Count < 10 && imageQue.Count > 0)
        {
            var id = imageQue.FirstOrDefault();
            if (!string.IsNullOrEmpty(id))
            {
                FacebookProfileImage image;
                if (invitableFacebookProfileImages.TryGetValue(id, out image))
                {
                    FetchInvitableImage(image);
                    invitableFacebookProfileImages.Remove(id);
                }
                else
                {
                    FetchImage(id);
                }
                imageQue.Remove(id);
                pendingImages.Add(id);
            }
            else
            {
                imageQue.Remove(id);
            }
        }
    }

    /// <summary>
    /// Returns false while the id is queued or downloading, so repeated polls never queue it twice.
    /// </summary>
    private bool TryLoad(FacebookProfileImage image)
    {
        if (imageQue.Contains(image.FacebookId) || pendingImages.Contains(image.FacebookId))
        {
            return false;
        }

        Texture2D picture;
        if (cachedImages.ContainsKey(image.FacebookId) && cachedImages.TryGetValue(image.FacebookId, out picture))
        {
            image.Texture = picture;
            return true;
        }

        if (TryFetchLocally(image.FacebookId, image.IsInvitableFriend, out picture))
        {
            image.Texture = picture;
            return true;
        }

        if (image.IsInvitableFriend)
        {
            // Invitable pictures are downloaded from their own PictureUrl, so the object is kept
            // for Update.
            invitableFacebookProfileImages.Add(image.FacebookId, image);
        }

        imageQue.Add(image.FacebookId);
        return false;
    }

    private void SaveLocally(string facebookId, bool isInvitable, Texture2D texture)
    {
		string imageLocation = string.Format("{0}{1}",Application.persistentDataPath, imageFileLocation);

		if (!Directory.Exists(imageLocation))
		{
			Directory.CreateDirectory(imageLocation);
		}

		string filePath = string.Format("{0}{1}/{2}.png",Application.persistentDataPath, imageFileLocation, facebookId);
		// Non-invitable textures are rescaled to a FacebookImageSize square before encoding;
		// invitable ones are written at their downloaded size.
		int size = FacebookWrapper.FacebookImageSize;
		if (isInvitable)
		{
			size = 50;
		}
		else
		{
			TextureScale.Bilinear(texture, size, size);
		}
		File.WriteAllBytes(filePath,texture.EncodeToPNG());
    }

    //provide an image from disk if there is one. invitable images are loaded as 50x50
    private bool TryFetchLocally(string facebookId, bool isInvitable, out Texture2D texture)
    {
	
		string file = string.Format("{0}{1}/{2}.png",Application.persistentDataPath, imageFileLocation, facebookId);

        if (File.Exists(file))
        {
            byte[] fileData = File.ReadAllBytes(file);
            var size = FacebookWrapper.FacebookImageSize;
            if (isInvitable)
            {
                size = 50;
            }

			// The size given here is only a starting value, since LoadImage replaces it with the
			// PNG's own dimensions; mipmaps are built only for non-invitable pictures.
			texture = new Texture2D(size, size, TXFORMAT, !isInvitable, true);
            texture.LoadImage(fileData);
            return true;
        }
        texture = null;
        return false;
    }

    private void FetchInvitableImage(FacebookProfileImage image)
    {
        AdventureFrameworkGrandWizard.Instance.StartCoroutine(FetchInvitableImageCoroutine(image, this));
    }

    //Friend image
    private void FetchImage(string facebookId)
    {
        AdventureFrameworkGrandWizard.Instance.StartCoroutine(FetchImageCoroutine(facebookId, this));
    }

    public static IEnumerator FetchInvitableImageCoroutine(FacebookProfileImage image, IFacebookProfileImageLoaderCallbacks loaderCallbacks)
    {
        // Invitable pictures come straight from PictureUrl, and their pixels are copied into a new
        // RGB24 texture without mipmaps.
        using (WWW img = new WWW(image.PictureUrl))
        {
            yield return img;

            if (string.IsNullOrEmpty(img.error))
            {
				Texture2D tex2 = new Texture2D(img.texture.width, img.texture.height, TXFORMAT, false, true);
                tex2.SetPixels(img.texture.GetPixels());
                tex2.Apply(true);

                loaderCallbacks.FileFetchSuccess(image.FacebookId, true, tex2);
            }
            else
            {
                loaderCallbacks.FileFetchFailed(image.FacebookId);
            }
        }
    }

    public static IEnumerator FetchImageCoroutine(string facebookId, IFacebookProfileImageLoaderCallbacks loaderCallbacks)
    {
        // The "#fbid" placeholder in FacebookImageURL is replaced by the id, and redirect=false
        // makes the Graph API answer with JSON whose data.url holds the picture address, instead
        // of redirecting to the image.
        string url = FacebookWrapper.FacebookImageURL.Replace("#fbid", facebookId);

        JSONObject json;
        using (WWW img = new WWW(url + "&redirect=false"))
        {
            yield return img;
            json = new JSONObject(img.text);
        }

        // A missing data or url field ends the fetch as a failure, so the id still leaves
        // pendingImages and receives the placeholder.
        if (json["data"] == null)
        {
            loaderCallbacks.FileFetchFailed(facebookId);
            yield break;
        }

        JSONObject d = json["data"];

        if (d["url"] == null)
        {
            loaderCallbacks.FileFetchFailed(facebookId);
            yield break;
        }

        string imgURL = string.Empty;
        imgURL = d["url"].str;

        using (WWW img = new WWW(imgURL))
        {
            yield return img;

            #region loadedPic

            if (string.IsNullOrEmpty(img.error))
            {
                Texture2D tex2 = new Texture2D(img.texture.width, img.texture.height, TXFORMAT, true, true);
                tex2.SetPixels(img.texture.GetPixels());
                tex2.Apply(true);
                // Friend pictures, unlike invitable ones, are mipmapped and scaled to a
                // FacebookImageSize square before the callback.
                TextureScale.Bilinear(tex2, FacebookWrapper.FacebookImageSize, FacebookWrapper.FacebookImageSize);

                loaderCallbacks.FileFetchSuccess(facebookId, false, tex2);
            }
            else
            {
                loaderCallbacks.FileFetchFailed(facebookId);
            }
            #endregion
        }
    }

    /// <summary>
    /// Called from the coroutines; removing the id from pendingImages frees a slot for Update and
    /// lets TryLoad find the cached texture.
    /// </summary>
    public void FileFetchSuccess(string facebookId, bool isInvitable, Texture2D texture)
    {
        pendingImages.Remove(facebookId);
        cachedImages.Add(facebookId, texture);
        SaveLocally(facebookId, isInvitable, texture);
    }

    /// <summary>
    /// The placeholder goes into the cache so the waiting caller still gets a texture; it is never
    /// written to disk.
    /// </summary>
    public void FileFetchFailed(string facebookId)
    {
        pendingImages.Remove(facebookId);
        cachedImages.Add(facebookId, squirrlyImage);
    }
}

/*
 * Callbacks reporting whether a profile image fetch succeeded or failed.
 */
using UnityEngine;

public interface IFacebookProfileImageLoaderCallbacks
{
	void FileFetchSuccess(string facebookId, bool isInvitable, Texture2D image);
	void FileFetchFailed(string facebookId);
}

/*
 * Fills one high-score entry with its score, name and portrait. Entries with a Facebook id load
 * the friend's picture asynchronously through SetImage and OnTextureLoaded. Entries without one
 * show a localised or shortened name and a built-in sprite chosen by LoadFakeFriendImage.
 */
using UnityEngine;
using UnityEngine.UI;

internal class HighScoreUser : FacebookFriendImage
{
    public Text Score;
    public Text Name;
    public Image Image;
    public Image PortraitFrame;

    public void Fill(UserLevelScore userLevelScore)
    {
        Score.text = userLevelScore.Score.ToString();

        if (!string.IsNullOrEmpty(userLevelScore.FacebookId))
        {
            // The current player's own entry gets the highlight frame colour.
            if (userLevelScore.FacebookId == Assets.Account.Account.Instance.User.FacebookId)
            {
                PortraitFrame.color = new Color(0.5882353f, 1f, 0f, 1f);
            }
            // Over nine characters keeps the first eight plus a dot.
            string name = userLevelScore.Username.Length > 9 ? userLevelScore.Username.Substring(0, 8) + "." : userLevelScore.Username;
            Name.text = name;
            SetImage(userLevelScore.FacebookId, OnTextureLoaded, false);
        }
        else
        {
            // Case-insensitive; names with this prefix are treated as localisation keys rather
            // than display text.
            if (userLevelScore.Username.ToLower().StartsWith("player"))
            {
                Name.text = LocalizationManager.GetString(userLevelScore.Username);
            }
            else
            {
                string name = userLevelScore.Username.Length > 9 ? userLevelScore.Username.Substring(0, 8) + "." : userLevelScore.Username;
                Name.text = name;
            }
            LoadFakeFriendImage(userLevelScore.Username);
        }

    }

    private void OnTextureLoaded(Texture2D texture)
    {
        try
        {
            // Pivot at the bottom-left corner, covering the whole texture; a null texture throws
            // here and is only logged.
            Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            Image.sprite = s;
        }
        catch
        {
            Debug.LogWarning("can't set facebook image");
        }
    }
    private void LoadFakeFriendImage(string name)
    {
        string imageFileName = string.Empty;

        // Matching is exact, so "Player1" passes the prefix test above but falls through to the
        // default portrait.
        switch (name)
        {
            case "player1":
                imageFileName = "Friend_1";
                break;
            case "player2":
                imageFileName = "Friend_2";
                break;
            case "player3":
                imageFileName = "Friend_3";
                break;
            case "player4":
                imageFileName = "Friend_4";
                break;
            case "player5":
                imageFileName = "Friend_5";
                break;
            default:
                // The default branch uses the same highlight frame colour as the player's own
                // entry.
                PortraitFrame.color = new Color(0.5882353f, 1f, 0f, 1f);
                imageFileName = "ElliePortrait";
                break;
        }

        Sprite s = GameLibrary.Instance.Sprites[imageFileName];
        Image.sprite = s;
        // Simple type draws the sprite stretched, without slicing or tiling.
        Image.type = Image.Type.Simple;
    }
}

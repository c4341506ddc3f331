using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an item's like count. A click likes the item once per device (remembered in PlayerPrefs
/// under LIKED_&lt;itemId&gt;): the count goes up at once and takes the server's count when it answers.
/// </summary>
public class LikeButton : MonoBehaviour
{
    public const string LIKED_KEY_PREFIX = "LIKED_";

    public Text likesText;
    public Button button;
    /// <summary>
    /// Shown once the item is liked.
    /// </summary>
    public GameObject likedIndicator;

    private int _likes;
    private string _itemId;
    private LegoApi legoApi;

    void Awake()
    {
        if (button == null)
            button = GetComponent<Button>();
        if (button != null)
            button.onClick.AddListener(like);
    }

    public int likes
    {
        get { return _likes; }
        set
        {
            _likes = value;
            if (likesText != null)
                likesText.text = value.ToString();
        }
    }

    public string itemId
    {
        get { return _itemId; }
        set
        {
            _itemId = value;
            if (likedIndicator != null)
                likedIndicator.SetActive(isLiked());
        }
    }

    public void setLegoApi(LegoApi legoApi)
    {
        this.legoApi = legoApi;
    }

    public bool isLiked()
    {
        return !string.IsNullOrEmpty(_itemId) && PlayerPrefs.GetInt(LIKED_KEY_PREFIX + _itemId, 0) == 1;
    }

    public void like()
    {
        if (string.IsNullOrEmpty(_itemId) || isLiked())
            return;
        string likedId = _itemId;
        PlayerPrefs.SetInt(LIKED_KEY_PREFIX + likedId, 1);
        likes = _likes + 1;
        if (likedIndicator != null)
            likedIndicator.SetActive(true);
        (legoApi != null ? legoApi : LegoApi.instance).like(likedId, count =>
        {
            // The button may show another item by the time the server answers.
            if (count >= 0 && this != null && _itemId == likedId)
                likes = count;
        });
    }
}

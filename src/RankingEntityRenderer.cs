using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 順位情報レンダラ
/// </summary>
public class RankingEntityRenderer : MonoBehaviour
{
    #region Internal Component
    /// <summary>
    /// ユーザ名
    /// </summary>
    [SerializeField] private Text name = null;

    /// <summary>
    /// 順位
    /// </summary>
    [SerializeField] private Text place = null;

    /// <summary>
    /// スコア
    /// </summary>
    [SerializeField] private Text score = null;

    /// <summary>
    /// ポートレート
    /// </summary>
    [SerializeField] private Image portrait = null;

    /// <summary>
    /// 順位クラウン
    /// </summary>
    [SerializeField] private Image placeIconImage = null;

    /// <summary>
    /// 順位文字列フォーマット
    /// </summary>
    [SerializeField] private string placeTextFormat = null;

    /// <summary>
    /// 順位文字サイズ
    /// </summary>
    [SerializeField] private int placeTextSize = 64;

    /// <summary>
    /// 順位デフォルト文字サイズ
    /// </summary>
    [SerializeField] private int defaultPlaceSize = 64;

    /// <summary>
    /// スコア文字列フォーマット
    /// </summary>
    [SerializeField] private string scoreTextFormat = null;

    /// <summary>
    /// 順位デフォルト文字列
    /// </summary>
    [SerializeField] private string defaultPlaceText = null;

    /// <summary>
    /// NPC用文字色
    /// </summary>
    [SerializeField] private Color normalTextColor = Color.black;

    /// <summary>
    /// プレーヤー用文字色
    /// </summary>
    [SerializeField] private Color playerTextColor = Color.black;

    /// <summary>
    /// 順位クラウンスプライト
    /// </summary>
    [SerializeField]
    private Sprite[] placeCrownSprites = null;
    #endregion

    /// <summary>
    /// 情報表示
    /// </summary>
    /// <param name="name">ユーザ名</param>
    /// <param name="place">順位</param>
    /// <param name="score">スコア</param>
    /// <param name="isCurrentPlayer">本人フラグ</param>
    public void Render(string name, uint place, uint score, bool isCurrentPlayer)
    {
        this.name.text = name;
        // The formatted place is overwritten below when place is zero.
        this.place.text = place.ToString(this.placeTextFormat);
        this.score.text = score.ToString(this.scoreTextFormat);

        if (isCurrentPlayer)
        {
            this.name.color = playerTextColor;
            this.score.color = playerTextColor;
        }
        else
        {
            this.name.color = normalTextColor;
            this.score.color = normalTextColor;
        }

        // Zero means the entry has not been ranked yet, so the default text and size are used.
        if (0 == place)
        {
            this.place.text = defaultPlaceText;
            this.place.fontSize = defaultPlaceSize;
        }
        else
        {
            this.place.fontSize = placeTextSize;
        }


        // Crowns only go to places 1 up to the number of crown sprites; place 1 uses the first
        // sprite, and any other place hides the icon.
        if (0 < place && place <= placeCrownSprites.Length)
        {
            placeIconImage.sprite = placeCrownSprites[place-1];
            placeIconImage.enabled = true;
        }
        else
        {
            placeIconImage.sprite = null;
            placeIconImage.enabled = false;
        }
    }

    /// <summary>
    /// ユーザ画像表示
    /// </summary>
    /// <param name="sprite">ユーザ画像</param>
    public void ShowUserImage(Sprite sprite)
    {
        this.portrait.sprite = sprite;
    }
}

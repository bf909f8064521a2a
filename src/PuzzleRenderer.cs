using UnityEngine;
using Elnedor.Unity.Utilities;

/// <summary>
/// パズル画面のレンダラー
/// </summary>
public class PuzzleRenderer : MonoBehaviour
{
    /// <summary>
    /// プラネットオブジェクトプール名
    /// </summary>
    private static readonly string PLANET = "PLANET";

    // 属性
    /// <summary>
    /// マスクがおおわれているかどうか
    /// </summary>
    public bool IsShowMask { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        // The pool is built half a second later rather than in Start, so InitBlock called before
        // then has no pool to draw from.
        this.Invoke("CreatePuzzlePool", 0.50f);
    }

    /// <summary>
    /// オブジェクトプールを作る
    /// </summary>
    private void CreatePuzzlePool()
    {
        var columns = Settings<GameSettings>.Instance.Columns;
        var rows = Settings<GameSettings>.Instance.Rows;
        // One pooled block for each cell, for example 8 columns by 9 rows gives 72.
        MonoSingleton<GameObjectPool>.Instance.AddPool(PLANET, this.gameObject, Settings<GameSettings>.Instance.ReferencePlanetPrefab, columns * rows);
    }

    /// <summary>
    /// ブロック初期化
    /// </summary>
    /// <param name="column">列番号</param>
    /// <param name="row">行番号</param>
    /// <param name="sprite">画像(キャラクタ画像)</param>
    /// <returns>作成したゲームオブジェクト</returns>
    public GameObject InitBlock(int column, int row, Sprite sprite = null)
    {
        var element = MonoSingleton<GameObjectPool>.Instance.Get(PLANET);

        // Passing false keeps local values, so the local position set next is measured from the
        // board.
        element.transform.SetParent(this.transform, false);

        // 配置
        element.transform.localPosition = this.GetPosition(column, row);
        if (null != sprite)
        {
            // Only the first child's sprite is changed; with no sprite the pooled object keeps
            // whatever sprite it had before.
            element.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = sprite;
        }

        return element;
    }

    /// <summary>
    /// ゲームオブジェクトを作って、子要素に追加
    /// </summary>
    /// <param name="prefab">複製元プレハブ</param>
    /// <param name="sprite">設定するスプライト</param>
    /// <returns>作成されたゲームオブジェクト</returns>
    public GameObject Create(GameObject prefab, Sprite sprite)
    {
        var element = Instantiate(prefab);
        element.transform.SetParent(this.transform, false);

        if (null != sprite)
        {
            element.transform.GetComponentInChildren<SpriteRenderer>().sprite = sprite;
        }

        return element;
    }

    /// <summary>
    /// ブロックをプールに戻す
    /// </summary>
    /// <param name="block">ブロック</param>
    public void Recycle(GameObject block)
    {
        MonoSingleton<GameObjectPool>.Instance.Recycle(PLANET, block);
    }

    /// <summary>
    /// 座標位置取得
    /// </summary>
    /// <param name="index">インデックス</param>
    /// <returns>座標位置</returns>
    public Vector3 GetPosition(Index index)
    {
        return this.GetPosition(index.X, index.Y);
    }

    /// <summary>
    /// 座標取得
    /// </summary>
    /// <returns>座標位置</returns>
    /// <param name="index">インデックス</param>
    public Vector3 GetWorldPosition(Index index)
    {
        var position = this.GetPosition(index);
        return this.transform.TransformPoint(position);
    }

    /// <summary>
    /// マスク開閉エフェクト再生
    /// </summary>
    /// <param name="mask">マスクオブジェクト</param>
    /// <param name="isOpen">true:表示 false:非表示</param>
    public void MaskEffect(GameObject mask, bool isOpen)
    {
        var collider = mask.GetComponent<BoxCollider2D>();
        // The collider state records whether the mask is open, so asking for the current state
        // again does not replay the animation.
        if (collider.enabled == isOpen)
        {
            return;
        }

        collider.enabled = isOpen;

        var state = isOpen ? MaskState.open : MaskState.close;
        mask.PlayAnimation(state.ToString());

        this.IsShowMask = isOpen;
    }

    /// <summary>
    /// 座標取得
    /// </summary>
    /// <param name="column">列番号</param>
    /// <param name="row">行番号</param>
    /// <returns>座標位置</returns>
    private Vector3 GetPosition(int column, int row)
    {
        // Each cell is 0.886 wide and 0.8835 tall from a small origin offset; column 2, row 1
        // gives (1.8078, 0.9255, 1).
        return new Vector3(0.03580f + column * 0.886f, 0.042f + row * 0.8835f, 1.0f);
    }
}

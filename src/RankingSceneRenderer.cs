/*
 * Builds the ranking screen from score entities keyed by user id. It shows a grid with one
 * RankingEntityRenderer copy per entity, plus a separate copy for the current player in its own
 * container. Callers run Reset to create the dictionary, then add entries with AddScoreEntity or
 * SetUserEntity, then call Refresh. Refresh sorts by score, assigns places, and rebuilds all row
 * objects only when isNeedRecreate is set. Portrait textures that arrive through
 * RefreshPortraitImage become sprites and are pushed into rows on the next Refresh, and
 * isPortraitRendered keeps a row from being given its portrait twice. Initialize clears all state,
 * so the dictionary is null until Reset runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Elnedor.Unity.Utilities;

/// <summary>
/// ランキング画面のレンダラ
/// </summary>
[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Ranking")]
public class RankingSceneRenderer : GameInterfaceRenderer<RankingSceneRenderer>
{
    /// <summary>
    /// 閉じるボタンハンドラ
    /// </summary>
    public delegate void CloseButtonHandler();

    /// <summary>
    /// 閉じボタン
    /// </summary>
    [SerializeField] protected Button closeButton = null;

    /// <summary>
    /// デフォルトポートレートスプライト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Sprite defaultPortraitSprite = null;

    /// <summary>
    /// ユーザーランキングコンテナ
    /// </summary>
    [SerializeField]
    protected GameObject rankingUserContainer = null;

    /// <summary>
    /// ランキンググリッドコンテナ
    /// </summary>
    [SerializeField]
    protected GameObject rankingGridContainer = null;

    /// <summary>
    /// 順位エンティティレンダラ
    /// </summary>
    [SerializeField]
    protected RankingEntityRenderer rankingEntityRenderer = null;

    /// <summary>
    /// 再生成が必要かどうか
    /// </summary>
    protected bool isNeedRecreate;

    /// <summary>
    /// ユーザーランキング情報エンティティ
    /// </summary>
    protected RankingScoreEntity userRankingEntity = null;

    /// <summary>
    /// ユーザーポートレートレンダラー
    /// </summary>
    protected RankingEntityRenderer userPortraitRenderer = null;

    /// <summary>
    /// ランキングスコア情報エンティティ
    /// </summary>
    protected Dictionary<string, RankingScoreEntity> rankingScoreEntities = null;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <returns>自身</returns>
    protected override RankingSceneRenderer Initialize()
    {
        // rankingScoreEntities is left null here, so Refresh, AddScoreEntity, RefreshPortraitImage
        // and IsEntityExists all need Reset to have run first.
        this.isNeedRecreate = true;
        this.userRankingEntity = null;
        this.userPortraitRenderer = null;
        this.rankingScoreEntities = null;

        return this;
    }

    /// <summary>
    /// 開く
    /// </summary>
    public void Open()
    {
        this.Open(this);
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close()
    {
        this.Close(this);
    }

    /// <summary>
    /// リセット
    /// </summary>
    /// <param name="size">リセットサイズ</param>
    public void Reset(int size)
    {
        // size is only the starting capacity. Old row objects remain until the next Recreate,
        // which the flag forces.
        this.rankingScoreEntities = new Dictionary<string, RankingScoreEntity>(size);
        this.isNeedRecreate = true;
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Refresh()
    {
        // Sorting a copy leaves the dictionary untouched, but places are written into the shared
        // entity objects.
        List<RankingScoreEntity> rankingScoreEntities = new List<RankingScoreEntity>(this.rankingScoreEntities.Values);

        // Sorting before Recreate makes the rows instantiated in place order, and the grid lays
        // children out in that order.
        this.SortRankingOrder(rankingScoreEntities);

        if (isNeedRecreate)
        {
            // Rows are rebuilt only after Reset, AddScoreEntity or SetUserEntity, and otherwise
            // existing rows keep what they last rendered.
            Recreate(rankingScoreEntities);
            isNeedRecreate = false;
        }

        if (this.userRankingEntity != null)
        {
           // Appended after sorting, so it only takes part in the portrait loop. An entity from
           // SetUserEntity keeps place 0, which the row renderer shows as its default place text,
           // while a player added through AddScoreEntity is already in the list and gets a place.
           rankingScoreEntities.Add(userRankingEntity);
        }

        foreach (var scoreEntity in rankingScoreEntities)
        {
            //未レンダリング かつ ロード済み
            if (!scoreEntity.isPortraitRendered && scoreEntity.portrait != null)
            {
                // The cast needs the portrait to be a Texture2D. The sprite covers the whole
                // texture with a centred pivot.
                var sprite = Sprite.Create((Texture2D)scoreEntity.portrait, new Rect(0, 0, scoreEntity.portrait.width, scoreEntity.portrait.height), new Vector2(0.5f, 0.5f));
                
                if (scoreEntity.isCurrentPlayer)
                {
                    // The player's portrait also goes to the separate user panel, which Recreate
                    // creates whenever userRankingEntity is set.
                    userPortraitRenderer.ShowUserImage(sprite);
                }

                if (scoreEntity.renderer != null)
                {
                    scoreEntity.renderer.ShowUserImage(sprite);
                    // Only set when the entity has a grid row, so a user entity from SetUserEntity
                    // has its sprite rebuilt and reapplied on every Refresh.
                    scoreEntity.isPortraitRendered = true;
                }
            }
        }
    }

    /// <summary>
    /// 閉じるボタンのハンドラ設定
    /// </summary>
    /// <param name="handler">閉じるハンドラ</param>
    public void BindCloseHandler(CloseButtonHandler handler)
    {
        // Each call adds another listener, so binding twice runs the handler twice per click until
        // Unbind.
        this.closeButton.onClick.AddListener(() =>
        {
            handler();
        });
    }

    /// <summary>
    /// 情報をアンバインド
    /// </summary>
    public void Unbind()
    {
        // Removes every listener on the button, including any not added through BindCloseHandler.
        this.closeButton.onClick.RemoveAllListeners();
    }


    /// <summary>
    /// スコアエンティティ追加
    /// </summary>
    /// <param name="id">ユーザーID</param>
    /// <param name="name">ユーザー名</param>
    /// <param name="score">スコア</param>
    /// <param name="player">本人フラグ</param>
    public void AddScoreEntity(string id, string name, UInt32 score, bool player)
    {
        RankingScoreEntity entity = new RankingScoreEntity();

        entity.name = name;
        entity.score = score;
        entity.place = 0;
        entity.portrait = null;
        entity.renderer = null;
        entity.isCurrentPlayer = player;
        entity.isPortraitRendered = false;
        // Dictionary.Add throws on a duplicate id, and IsEntityExists lets callers check first.
        this.rankingScoreEntities.Add(id, entity);
        isNeedRecreate = true;

        if (player)
        {
            // A player added here sits both in the dictionary and in userRankingEntity, so it gets
            // a grid row and the user panel.
            userRankingEntity = entity;
        }
    }

    /// <summary>
    /// ユーザーエンティティ設定
    /// </summary>
    /// <param name="id">ユーザーID</param>
    /// <param name="name">ユーザー名</param>
    /// <param name="score">スコア</param>
    public void SetUserEntity(string id, string name, UInt32 score)
    {
        RankingScoreEntity entity = new RankingScoreEntity();

        entity.name = name;
        entity.score = score;
        entity.place = 0;
        entity.portrait = null;
        entity.renderer = null;
        entity.isCurrentPlayer = true;
        entity.isPortraitRendered = false;

        // Replaces any earlier user entity. It is not in the dictionary, so it gets no grid row
        // and no place from sorting.
        userRankingEntity = entity;
        isNeedRecreate = true;
    }

    /// <summary>
    /// 画像更新
    /// </summary>
    /// <param name="id">ユーザーＩＤ</param>
    /// <param name="portrait">画像</param>
    public void RefreshPortraitImage(string id, Texture portrait)
    {
        // Any id not in the dictionary is taken to be the user's, so userRankingEntity must be set
        // by then.
        if (this.rankingScoreEntities.ContainsKey(id))
        {
            RankingScoreEntity entity = this.rankingScoreEntities[id];
            entity.portrait = portrait;
        }
        else
        {
            userRankingEntity.portrait = portrait;
        }

        // Refreshing at once lets the new portrait show without waiting for another caller.
        this.Refresh();
    }

    /// <summary>
    /// スコアエンティティが存在するかどうか
    /// </summary>
    /// <param name="id">ユーザーID</param>
    /// <returns>存在すればtrue</returns>
    public bool IsEntityExists(string id)
    {
        return this.rankingScoreEntities.ContainsKey(id);
    }

    /// <summary>
    /// 再生成
    /// </summary>
    /// <param name="entities">順位エンティティ</param>
    protected void Recreate(List<RankingScoreEntity> entities)
    {
        GameObject container = this.rankingGridContainer;
        // Passing true also collects inactive rows, so hidden ones are destroyed too.
        RankingEntityRenderer[] renderers = container.GetComponentsInChildren<RankingEntityRenderer>(true);
        GridLayoutGroup gridLayoutGroup = this.rankingGridContainer.GetComponent<GridLayoutGroup>();

        foreach (RankingEntityRenderer renderer in renderers)
        {
            // Destroy is deferred to the end of the frame, so old rows are still children while
            // the new ones are added.
            UnityEngine.Object.Destroy(renderer.gameObject);
        }

        if (this.userPortraitRenderer != null)
        {
            UnityEngine.Object.Destroy(this.userPortraitRenderer.gameObject);
        }

        foreach (RankingScoreEntity entity in entities)
        {
            // The row is kept on the entity so Refresh can later push its portrait there.
            var renderer = entity.renderer = UnityEngine.Object.Instantiate<RankingEntityRenderer>(rankingEntityRenderer);
            renderer.Render(entity.name, entity.place, entity.score, entity.isCurrentPlayer);
            // Rows start with the default portrait, and the flag below is reset so an already
            // loaded texture is applied again to the new row.
            renderer.ShowUserImage(this.defaultPortraitSprite);
            renderer.transform.SetParent(container.transform, false);
            entity.isPortraitRendered = false;
        }

        // Height equals (cell height + spacing) × rows. For example, cells of 100 with spacing 10
        // and 5 rows give 550, while the width is kept.
        gridLayoutGroup.GetComponent<RectTransform>().sizeDelta = new Vector2(
            gridLayoutGroup.GetComponent<RectTransform>().sizeDelta.x,
            (gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y) * entities.Count);

        if (this.userRankingEntity != null)
        {
            // The user panel is created without the default portrait that grid rows get.
            this.userPortraitRenderer = UnityEngine.Object.Instantiate<RankingEntityRenderer>(rankingEntityRenderer);
            this.userPortraitRenderer.Render(userRankingEntity.name, userRankingEntity.place, userRankingEntity.score, userRankingEntity.isCurrentPlayer);
            this.userPortraitRenderer.transform.SetParent(rankingUserContainer.transform, false);
        }
    }

    /// <summary>
    /// スコア順に並べて順位を設定
    /// </summary>
    /// <param name="entities">順位エンティティ</param>
    protected void SortRankingOrder(List<RankingScoreEntity> entities)
    {
        //スコアの降順でソート
        entities.Sort((a, b) => { return b.score.CompareTo(a.score); });

        // Places follow list position: scores 900, 700 and 700 give places 1, 2 and 3, and
        // List.Sort does not keep a fixed order between equal scores.
        for (int i = 0; i < entities.Count; i++)
        {
            entities[i].place = (uint)(i + 1);
        }
    }

    /// <summary>
    /// ランキングスコアエンティティ
    /// </summary>
    protected class RankingScoreEntity
    {
        public string name;
        public UInt32 score;
        public UInt32 place;
        public Texture portrait;
        /// <summary>
        /// Null until Recreate gives the entity a grid row.
        /// </summary>
        public RankingEntityRenderer renderer;
        public bool isCurrentPlayer;
        /// <summary>
        /// Set once a loaded portrait reaches the grid row. It is cleared again whenever Recreate
        /// replaces that row.
        /// </summary>
        public bool isPortraitRendered;
    }
}

/*
 * Shows the quest hint panel, filling its bolt count and description, then runs an in, idle and
 * out animation sequence as a chain of steps from the Coroutine helper. Both Open overloads fill
 * the same images and texts, call Show, and start a chain whose first step calls the inherited
 * Open(this) and plays the in-animation. Its last step calls Close(this) after a wait on the
 * out-animation. The three-argument overload also deactivates every object in hiddenGameObjects,
 * and after the idle step it uses a Coroutine.Until step built on the caller's handler. The
 * one-argument overload takes its description from locale settings and uses another
 * WaitForAnimator step in that position. RequireComponent keeps an Animator on the object for
 * GetComponent to find.
 */
using UnityEngine;
using Elnedor.Unity.Utilities;

/// <summary>
/// クエストヒントのレンダラー
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))]
[Resource("Prefabs", "UI", "UI_Hint")]
public class QuestHintRenderer : GameInterfaceRenderer<QuestHintRenderer>
{
    /// <summary>
    /// 背景スプライト
    /// </summary>
    [SerializeField] protected Sprite background = null;

    /// <summary>
    /// 背景画像
    /// </summary>
    [SerializeField] protected UnityEngine.UI.Image backgroundImage = null;

    /// <summary>
    /// ボルト画像
    /// </summary>
    [SerializeField] protected UnityEngine.UI.Image boltImage = null;

    /// <summary>
    /// ボルト数テキスト
    /// </summary>
    [SerializeField] protected UnityEngine.UI.Text boltText = null;

    /// <summary>
    /// 説明テキスト
    /// </summary>
    [SerializeField] protected UnityEngine.UI.Text descriptionText = null;
     
    /// <summary>
    /// 待機アニメーション名
    /// </summary>
    [SerializeField] protected string onIdleAnimation = null;

    /// <summary>
    /// テキストボックスが開くアニメーション名
    /// </summary>
    [SerializeField] protected string onInAnimation = null;

    /// <summary>
    /// テキストボックスが閉まるアニメーション名
    /// </summary>
    [SerializeField] protected string onOutAnimation = null;

    /// <summary>
    /// 非表示にするゲームオブジェクト
    /// </summary>
    [SerializeField]
    protected GameObject[] hiddenGameObjects = null;

    /// <summary>
    /// ゲーム開始デリゲート
    /// </summary>
    public delegate bool GameStartedHandler();

    /// <summary>
    /// ヒントを開く
    /// </summary>
    /// <param name="description">説明メッセージ</param>
    /// <param name="bolts">ボルト数</param>
    /// <param name="handler">ゲーム開始デリゲート</param>
    public void Open(string description, string bolts, GameStartedHandler handler)
    {
        // Fetched once and captured by every lambda below, so all steps drive the same Animator.
        var animator = GetComponent<Animator>();

        this.boltText.text = bolts;
        this.descriptionText.text = description;
        this.backgroundImage.sprite = this.background;

        this.backgroundImage.gameObject.SetActive(true);
        this.boltImage.gameObject.SetActive(true);
        this.boltText.gameObject.SetActive(true);
        this.descriptionText.gameObject.SetActive(true);
        // hiddenGameObjects must be assigned, or this loop dereferences null. Nothing in this
        // class turns these objects back on.
        foreach (var hiddenGameObject in hiddenGameObjects)
        {
            hiddenGameObject.SetActive(false);
        }

        // Show runs right away, before the chain's first step calls the inherited Open.
        this.Show();

        this.StartCoroutine(
            Coroutine.Chain(
                this,
                Coroutine.Do(
                    () =>
                    {
                        // This is the inherited Open taking the renderer, not either public
                        // overload. Placing it in a step delays it until the chain starts.
                        this.Open(this);
                        // The WaitForAnimator step that follows waits on this in-animation before
                        // idle begins.
                        animator.Play(this.onInAnimation);
                    }),

                Coroutine.WaitForAnimator(animator),

                Coroutine.Do(() => animator.Play(this.onIdleAnimation)),

                Coroutine.Until(
                    () => handler(),
                    true),
                
                Coroutine.Do(() => animator.Play(this.onOutAnimation)),

                Coroutine.WaitForAnimator(animator),
                
                Coroutine.Do(
                    () =>
                    {
                        // Last step, so the panel closes only after the out-animation wait has
                        // finished.
                        this.Close(this);
                    })));
    }

    /// <summary>
    /// ヒントを開く
    /// </summary>
    /// <param name="bolts">ボルト数</param>
    public void Open(string bolts)
    {
        var animator = GetComponent<Animator>();

        this.boltText.text = bolts;
        // The text comes from the locale key "questHintText" instead of a parameter.
        this.descriptionText.text = Settings<LocaleSettings>.Instance.GetDialogText("questHintText");
        this.backgroundImage.sprite = this.background;

        this.backgroundImage.gameObject.SetActive(true);
        this.boltImage.gameObject.SetActive(true);
        this.boltText.gameObject.SetActive(true);
        this.descriptionText.gameObject.SetActive(true);

        // Unlike the other overload, hiddenGameObjects are left as they are.
        this.Show();

        this.StartCoroutine(
            Coroutine.Chain(
                this,
                Coroutine.Do(
                    () =>
                    {
                        this.Open(this);
                        animator.Play(this.onInAnimation);
                    }),

                Coroutine.WaitForAnimator(animator),

                Coroutine.Do(() => animator.Play(this.onIdleAnimation)),

                Coroutine.WaitForAnimator(animator),

                Coroutine.Do(() => animator.Play(this.onOutAnimation)),

                Coroutine.WaitForAnimator(animator),

                Coroutine.Do(
                    () =>
                    {
                        // Closes only after the out-animation wait, as in the other overload.
                        this.Close(this);
                    })));
    }
}

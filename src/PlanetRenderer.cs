/*
 * Drives the visuals of a single planet tile: three serialized sprite renderers (glow, planet
 * body, hint), an optional swapped-in special object, and the Animator on the same GameObject.
 * Start caches the Animator and sets Tempo. Until Start runs, Time returns 0, TotalTime returns 1
 * and AnimationState ignores writes. The public handlers only update Tempo or raise EnabledEvent
 * and MaximumEvent, which start with empty handlers so they can be raised with no subscribers.
 * ToSpecial hides the planet sprite and parents a prefab copy under it, and Reset destroys that
 * copy and puts the sprite back on the "Puzzle" sorting layer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 行星インターフェースのレンダラー
/// </summary>
public class PlanetRenderer : MonoBehaviour
{
    /// <summary>
    /// 光
    /// </summary>
    [SerializeField] private SpriteRenderer glow;

    /// <summary>
    /// ブロック
    /// </summary>
    [SerializeField] private SpriteRenderer planet;

    /// <summary>
    /// ヒント
    /// </summary>
    [SerializeField] private SpriteRenderer hint;

    /// <summary>
    /// 特別ブロック
    /// </summary>
    private GameObject special;

    /// <summary>
    /// アニメーター
    /// </summary>
    private Animator animator;

    /// <summary>
    /// プラネットの状態が変わった時のイベント
    /// </summary>
    public event Action<bool> EnabledEvent = (_) => { };

    /// <summary>
    /// 最大点の時のイベント
    /// </summary>
    public event Action MaximumEvent = () => { };

    /// <summary>
    /// テンポ
    /// </summary>
    public TEMPO Tempo { get; private set; }

    /// <summary>
    /// アニメーション時刻
    /// </summary>
    public float Time
    {
        get
        {
            // The Animator is only cached in Start, so earlier reads get 0 instead of a null
            // dereference.
            if (animator == null)
            {
                return 0.0f; // 未初期化
            }

            // Normalized time on layer 0: 0 at the state's start and 1 after one pass, growing
            // past 1 for looping states (2.5 is halfway through the third pass).
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
        set
        {
            // There is no null check here, unlike the getter, so this needs Start to have run
            // first.
            animator.JumpTo(value);
        }
    }

    /// <summary>
    /// アニメーション全体時間
    /// </summary>
    public float TotalTime
    {
        get
        {
            if (animator == null)
            {
                // Before Start this reports 1, so the total is never zero.
                return 1.0f; // 未初期化
            }

            var info = animator.GetCurrentAnimatorStateInfo(0);
            // Length of the current state on layer 0, in seconds.
            return info.length;
        }
    }

    /// <summary>
    /// アニメーションステータス
    /// </summary>
    public string AnimationState
    {
        set
        {
            if (animator == null)
            {
                return;
            }

            // Restarts the named state on layer 0 from time 0, even if it is already playing.
            animator.Play(value, 0, 0.0f);
        }
    } 

    /// <summary>
    /// 初期化
    /// </summary>
    public void Start()
    {
        this.animator = this.GetComponent<Animator>();

        // Both enable handlers also reset Tempo to Good, so only OnTempo sets any other value.
        this.Tempo = TEMPO.Good;
    }

    /// <summary>
    /// プラネットが有効になった時のハンドラ
    /// </summary>
    public void OnPlanetEnabled()
    {
        this.Tempo = TEMPO.Good;
        this.EnabledEvent(true);
    }

    /// <summary>
    /// プラネットが無効になった時のハンドラ
    /// </summary>
    public void OnPlanetDisabled()
    {
        this.Tempo = TEMPO.Good;
        this.EnabledEvent(false);
    }

    /// <summary>
    /// テンポが変わった時のハンドラ
    /// </summary>
    /// <param name="tempo">新しいテンポ</param>
    public void OnTempo(TEMPO tempo)
    {
        this.Tempo = tempo;
    }

    /// <summary>
    /// 最大点の時のアニメーションが終わったイベント
    /// </summary>
    public void OnMaximum()
    {
        this.MaximumEvent();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Reset()
    {
        // The layer changes while special still exists, so its renderers are switched too just
        // before they are destroyed.
        this.ChangeLayer("Puzzle");
        this.planet.color = Color.white;
        this.planet.enabled = true;

        if (null != this.special)
        {
            // Destroy takes effect later in the frame, so the field is cleared at once to keep
            // ChangeLayer and ToSpecial off the old object.
            Destroy(this.special);
            this.special = null;
        }
    }

    /// <summary>
    /// レイヤー変更
    /// </summary>
    /// <param name="name">レイヤー名</param>
    public void ChangeLayer(string name)
    {
        this.glow.sortingLayerName = name;
        this.hint.sortingLayerName = name;
        this.planet.sortingLayerName = name;

        if (null != this.special)
        {
            // Includes the root's own SpriteRenderer as well as active children.
            var renderers = this.special.GetComponentsInChildren<SpriteRenderer>();
            foreach (var spriteRenderer in renderers)
            {
                spriteRenderer.sortingLayerName = name;
            }
        }
    }

    /// <summary>
    /// プレハブに切り替え
    /// </summary>
    /// <param name="prefab">プレハブ</param>
    /// <param name="time">アニメーション開始時刻</param>
    public void ToSpecial(GameObject prefab, float time)
    {
        // The base sprite stays hidden until Reset turns it back on.
        this.planet.enabled = false;

        this.special = Instantiate(prefab);
        // Setting parent keeps the world pose, so local position and scale are reset to put the
        // copy at the planet's origin at the planet's scale.
        this.special.transform.parent = this.planet.transform;
        this.special.transform.localPosition = Vector3.zero;
        this.special.transform.localScale = Vector3.one;
        this.special.name = "Sp";

        var anim = this.special.GetComponent<Animator>();
        // time is a normalized start point, so 0.5 starts "Idle" halfway through, and the prefab
        // needs an Animator with that state.
        anim.Play("Idle", 0, time);
    }
}

/*
 * Creates, plays and removes battle effect objects using a serialized table that maps each
 * BattleEffect to a parent and a prefab. Effects listed in poolInfos are taken from and returned
 * to the shared GameObjectPool under the effect's enum name. All other effects are instantiated
 * and later destroyed. Create looks up the table entry, places the object and starts the first of
 * Animator, Animation or ParticleSystem it finds, and CreateByTime adds a delayed recycle or
 * destroy. Named effects such as danger, speed lines, combo hint and defeat bonus are cached in
 * fields, so their show and clear methods work on that one object.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Elnedor.Unity.Utilities;
using Elnedor.Unity.Tween;
using Holoville.HOTween;

/// <summary>
/// 用于控制游戏中的特效动画
/// </summary>
public class EffectController : MonoBehaviour
{
    /// <summary>
    /// 特效池子
    /// </summary>
    [SerializeField]
    private List<PoolInfo> poolInfos;

    /// <summary>
    /// 特效动画
    /// </summary>
    [SerializeField]
    List<EffectInfo> effects;

    #region cache animation
    /// <summary>
    /// 时空挪移动画
    /// </summary>
    private GameObject hyperSpaceEffect;

    /// <summary>
    /// 危险动画
    /// </summary>
    private GameObject dangerEffect;

    /// <summary>
    /// 结局动画
    /// </summary>
    private GameObject endingEffect;

    /// <summary>
    /// 结局动画
    /// </summary>
    private GameObject congratulationsEffect;

    /// <summary>
    /// 速度线动画
    /// </summary>
    private GameObject speedlineEffect;

    /// <summary>
    /// 雷电传送动画
    /// </summary>
    private GameObject lighteningBonusEffect;

    /// <summary>
    /// 连击动画
    /// </summary>
    private GameObject comboHintEffect;

    /// <summary>
    /// 单次特效
    /// </summary>
    private GameObject effect;
    #endregion

    /// <summary>
    /// 初始化
    /// </summary>
    private void Start()
    {
        // CreateEffectPool runs half a second after Start, so a pooled effect requested before
        // then reaches GameObjectPool.Get before its pool has been added.
        Invoke("CreateEffectPool", 0.5f);
    }

    /// <summary>
    /// 创建缓存池
    /// </summary>
    private void CreateEffectPool()
    {
        foreach (var poolInfo in poolInfos)
        {
            // Each pool entry is matched to the first EffectInfo with the same enum value; a pool
            // entry with no matching effect is skipped and no pool is registered for it.
            var effect = effects.Where(e => e.Effect == poolInfo.Effect).FirstOrDefault();
            if (effect != null)
            {
                // The pool key is the enum name. Create passes the same string to Get and
                // CreateByTime passes it to Recycle, so all three must stay in step.
                MonoSingleton<GameObjectPool>.Instance.AddPool(effect.Effect.ToString(), effect.Parent, effect.Prefab, poolInfo.Count);
            }
        }
    }

    /// <summary>
    /// 生产时延动画
    /// </summary>
    public GameObject CreateByTime(BattleEffect effect, Vector3 position = default(Vector3), float time = 1)
    {
        GameObject effectObject = Create(effect, position);
        // A time of zero or less leaves the object in place, and the caller must remove it.
        if (time > 0)
        {
            // Pooled effects go back to their pool after the delay, while others are destroyed;
            // with the default time of 1 this happens one scaled second after creation.
            PoolInfo poolInfo = poolInfos.Where(i => i.Effect == effect).FirstOrDefault();
            if (poolInfo != null)
            {
                StartCoroutine(RecycleEffect(effect.ToString(), effectObject, time));
            }
            else
            {
                StartCoroutine(RemoveEffect(effectObject, time));
            }

        }
        return effectObject;
    }


    /// <summary>
    /// 生产动画
    /// </summary>
    public GameObject Create(BattleEffect effect, Vector3 position = default(Vector3))
    {
        // An effect with no entry in the effects table returns null without touching the pool,
        // even when a pool entry exists.
        var model = effects.Where(i => i.Effect == effect).FirstOrDefault();
        if (model == null)
        {
            return null;
        }

        // A pool entry decides where the object comes from: pooled objects are fetched by enum
        // name, while non-pooled ones are instantiated under the table entry's Parent.
        PoolInfo poolInfo = poolInfos.Where(i => i.Effect == effect).FirstOrDefault();
        if (poolInfo != null)
        {
            GameObject effectObject = MonoSingleton<GameObjectPool>.Instance.Get(effect.ToString());
            // On the pooled path the local position is always set, so the default zero moves a
            // reused object to its parent's origin, unlike SetEffect, which ignores zero.
            effectObject.transform.localPosition = position;
            // Both paths call PlayAnimation with time 0, so a reused pooled object is restarted
            // and not left where its last run ended.
            PlayAnimation(effectObject);
            return effectObject;
        }
        else
        {
            GameObject effectObject = this.Create(model.Parent, model.Prefab, position);
            PlayAnimation(effectObject);
            return effectObject;
        }
    }

    /// <summary>
    /// 创建UIeffect
    /// </summary>
    public GameObject Create(GameObject parent, GameObject prefab, Vector3 position)
    {
        GameObject effect = Instantiate(prefab);
        // The copy is activated explicitly, so an inactive prefab still yields a visible effect.
        effect.SetActive(true);

        if (null != parent)
        {
            // Passing false keeps the prefab's local transform relative to the new parent instead
            // of preserving its world position.
            effect.transform.SetParent(parent.transform, false);
        }

        SetEffect(effect, position);
        return effect;
    }

    /// <summary>
    /// 创建UIeffect
    /// </summary>
    public GameObject Create(BattleEffect effect, GameObject parent, Vector3 position = default(Vector3))
    {
        GameObject prefab = GetPrefab(effect);
        // Unlike the other overloads, this one neither activates the copy nor calls PlayAnimation;
        // only a child ParticleSystem is started, through SetEffect.
        GameObject effectObject = Instantiate(prefab);

        if (null != parent)
        {
            // The copy is renamed to the enum name only when it gets a parent.
            effectObject.name = effect.ToString();
            effectObject.transform.SetParent(parent.transform, false);
        }

        SetEffect(effectObject, position);
        return parent;
    }

    /// <summary>
    /// 设置特效属性
    /// </summary>
    private void SetEffect(GameObject effectObject, Vector3 position)
    {
        // A zero position means keeping the prefab's own local position, so this path cannot place
        // an effect exactly at the parent origin.
        if (position != Vector3.zero)
        {
            effectObject.transform.localPosition = position;
        }

        // Only the first ParticleSystem found on the object or its children is played.
        var particle = effectObject.GetComponentInChildren<ParticleSystem>();
        if (null != particle)
        {
            particle.Play();
        }
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    public void PlayAnimation(GameObject effect, float time = 0)
    {
        var animator = effect.GetComponent<Animator>();
        var animation = effect.GetComponent<Animation>();
        var particle = effect.GetComponentInChildren<ParticleSystem>();

        // Only one kind of animation is started, in the order Animator, then legacy Animation,
        // then ParticleSystem; time is used only in the Animator case.
        if (animator != null)
        {
            animator.JumpTo(time);
        }
        else if (animation != null)
        {
            animation.Play();
        }
        else if (particle != null)
        {
            particle.Play();
        }
    }

    /// <summary>
    /// 清理缓存
    /// </summary>
    public void Clear()
    {
        // Every cached effect is destroyed and its field nulled, so the guarded show methods
        // create fresh objects on their next call.
        Destroy(hyperSpaceEffect);
        Destroy(dangerEffect);
        Destroy(endingEffect);
        Destroy(congratulationsEffect);
        Destroy(speedlineEffect);
        Destroy(lighteningBonusEffect);
        Destroy(comboHintEffect);
        Destroy(effect);

        hyperSpaceEffect = null;
        dangerEffect = null;
        endingEffect = null;
        congratulationsEffect = null;
        speedlineEffect = null;
        lighteningBonusEffect = null;
        comboHintEffect = null;
        effect = null;
    }

    /// <summary>
    /// 移除对象
    /// </summary>
    private IEnumerator RemoveEffect(GameObject effectObject, float time)
    {
        yield return new WaitForSeconds(time);

        Destroy(effectObject);
    }

    /// <summary>
    /// 回收对象
    /// </summary>
    private IEnumerator RecycleEffect(string type, GameObject effectObject, float time)
    {
        yield return new WaitForSeconds(time);

        // The type string must equal the key registered in CreateEffectPool for the object to
        // return to the right pool.
        MonoSingleton<GameObjectPool>.Instance.Recycle(type, effectObject);
    }

    /// <summary>
    /// 展示警示
    /// </summary>
    public void ShowDanger(float time)
    {
        // The danger effect is created only while the field is empty; repeated calls before
        // ClearDanger neither recreate it nor restart it at the new time.
        if (null == dangerEffect)
        {
            dangerEffect = Create(BattleEffect.Danger);
            // time goes to PlayAnimation, so an Animator-based danger effect starts from that
            // point and not from the beginning.
            PlayAnimation(dangerEffect, time);
        }
    }

    /// <summary>
    /// 清理警示
    /// </summary>
    public void ClearDanger()
    {
        if (null != dangerEffect)
        {
            Destroy(dangerEffect);
            dangerEffect = null;
        }
    }

    /// <summary>
    /// 速度线
    /// </summary>
    public void SpeedlineEffect()
    {
        if (null == speedlineEffect)
        {
            // Created once and kept until ClearSpeedlineEffect or Clear.
            speedlineEffect = Create(BattleEffect.Speedline);
        }
    }

    /// <summary>
    /// 移除速度线
    /// </summary>
    public void ClearSpeedlineEffect()
    {
        if (null != speedlineEffect)
        {
            Destroy(speedlineEffect);
            speedlineEffect = null;
        }
    }

    /// <summary>
    /// 展示结局
    /// </summary>
    public void EndingEffect()
    {
        // Neither field is checked first, so a second call replaces both references;
        // SynchronizeTempo acts on the congratulations object created here.
        endingEffect = Create(BattleEffect.Ending);
        congratulationsEffect = Create(BattleEffect.Congratulations);
    }

    /// <summary>
    /// 一次性效果
    /// </summary>
    public void Once(BattleEffect type, float time = 0.5f)
    {
        // With the default 0.5, the effect is destroyed half a second of scaled time after it
        // appears.
        StartCoroutine(CreateEffect(type, time));
    }

    /// <summary>
    /// 同步节奏
    /// </summary>
    public void SynchronizeTempo(float time)
    {
        if (null != congratulationsEffect)
        {
            // Does nothing until EndingEffect has created the congratulations effect.
            congratulationsEffect.JumpAnimation(time);
        }
    }

    private IEnumerator CreateEffect(BattleEffect type, float time)
    {
        // All Once effects share the single effect field, so while one is alive a further call
        // only waits one frame and shows nothing.
        if (null == effect)
        {
            effect = Create(type);
            yield return new WaitForSeconds(time);
            Destroy(effect);
            effect = null;
        }
        yield return null;
    }

    /// <summary>
    /// 时空挪移效果
    /// </summary>
    /// <param name="callback">动画结束后的回调</param>
    public void ShowHyperSpace(Action callback)
    {
        hyperSpaceEffect = Create(BattleEffect.HyperSpace);
        var animator = hyperSpaceEffect.GetComponent<Animator>();
        // The field is cleared and the callback run only after WaitForAnimator finishes for the
        // HyperSpace animator, so callers continue inside the callback and not when this method
        // returns.
        StartCoroutine(Coroutine.Chain
            (this,
            Coroutine.WaitForAnimator(animator),
            Coroutine.Do(() =>
            {
                Destroy(hyperSpaceEffect);
                hyperSpaceEffect = null;
                // A null callback is allowed and simply skipped.
                if (null != callback)
                {
                    callback();
                }
            })
            ));
    }

    /// <summary>
    /// 连击提示
    /// </summary>
    public void ComboHintEffect(Color color)
    {
        // The combo hint is created once and reused; each call restarts its animation and
        // recolours the first Image under it.
        if (comboHintEffect == null)
        {
            comboHintEffect = Create(BattleEffect.ComboHint);
        }
        comboHintEffect.JumpAnimation();
        comboHintEffect.GetComponentInChildren<UnityEngine.UI.Image>().color = color;
    }

    /// <summary>
    /// 击败奖励
    /// </summary>
    public void ShowDefeatLighteningBouns(int count)
    {
        // A bonus effect still playing is destroyed and replaced, so at most one exists through
        // this field.
        if (lighteningBonusEffect != null)
        {
            Destroy(lighteningBonusEffect);
        }
        lighteningBonusEffect = Create(BattleEffect.DefeatBonus);
        // The prefab must contain a child named Lightening_Group that carries
        // RandomComponentActive, which receives the count.
        var lighteningGroup = lighteningBonusEffect.transform.FindChild("Lightening_Group").gameObject;
        var randomShow = lighteningGroup.GetComponent<RandomComponentActive>();
        randomShow.Show(lighteningGroup, count);
        var animator = lighteningBonusEffect.GetComponent<Animator>();
        // Speed is min(1, 1/timeScale): at timeScale 2 the animator runs at 0.5 to offset the
        // faster clock, while at 0.3 the quotient 3.33 is capped to normal speed 1.
        animator.speed = Mathf.Min(1f, 1f / Time.timeScale);
        StartCoroutine(Coroutine.Chain
            (this,
            Coroutine.WaitForAnimator(animator),
            Coroutine.Do(() =>
            {
                Destroy(lighteningBonusEffect);
                lighteningBonusEffect = null;
            })
            ));
    }

    /// <summary>
    /// 获取特效预设
    /// </summary>
    private GameObject GetPrefab(BattleEffect effect)
    {
        // Returns the Prefab of the first table entry for the effect.
        return effects.Where(i => i.Effect == effect).FirstOrDefault().Prefab;
    }

    #region Classes
    /// <summary>
    /// 特效信息
    /// </summary>
    [System.Serializable]
    internal class EffectInfo
    {
        public BattleEffect Effect;
        /// <summary>
        /// Parent may be null, in which case the instantiated effect stays at the scene root.
        /// </summary>
        public GameObject Parent;
        public GameObject Prefab;
    }

    /// <summary>
    /// 池子信息
    /// </summary>
    [System.Serializable]
    internal class PoolInfo
    {
        public BattleEffect Effect;
        /// <summary>
        /// Pool size passed to AddPool; five unless set in the inspector.
        /// </summary>
        public int Count = 5;
    }
    #endregion
}

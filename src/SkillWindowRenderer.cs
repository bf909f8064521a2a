/*
 * Builds a modal window that describes a skill and the characters involved with it. The first
 * Setup creates and activates the window, then starts a coroutine that, after a short delay, fills
 * in the title, the skill text and one character figure per slot. The second Setup adds a confirm
 * action on open: when the team skill is usable, it saves every listed character as a team member
 * and then runs the caller's handler. ShowConfirmButton turns the window into a single
 * close-labelled button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

[DisallowMultipleComponent]
[ResourceAttribute("Prefabs", "UI", "UI_Window")]
public class SkillWindowRenderer : ModalWindowRenderer
{
    public delegate void ButtonUseHandler();

    // Property collection
    [SerializeField]
    protected string characterLayer;

    [SerializeField]
    protected Color characterUseableColor;

    [SerializeField]
    protected Color characterUnusableColor;

    [SerializeField]
    protected Text skillText;

    [SerializeField]
    protected Text[] skillLevelTexts;

    [SerializeField]
    protected GameObject[] characterContainer;


    public SkillWindowRenderer Setup(SkillModel skill, CharacterModel[] characters, GameObject parent = null, Camera camera = null)
    {
        SkillWindowRenderer ret = Create(parent, camera) as SkillWindowRenderer;
        // The object must be active before StartCoroutine, because Unity will not start coroutines
        // on inactive objects. The coroutine fills ret, not this.
        ret.gameObject.SetActive(true);
        ret.StartCoroutine(this.Setup(ret, skill, characters, parent));

        return ret;
    }

    public SkillWindowRenderer Setup(SkillModel skill, Boolean teamSkillUsable, CharacterModel[] characters, ButtonUseHandler handler, GameObject parent = null, Camera camera = null)
    {
        SkillWindowRenderer ret = Setup(skill, characters, parent, camera);
        // On open, a usable team skill gets the use label and a listener that saves each character
        // under its Color before calling handler. Otherwise the confirm button only becomes
        // non-interactable.
        ret.OnOpenRenderer += delegate
        {
            if (teamSkillUsable)
            {
                String useText = Settings<LocaleSettings>.Instance.ElementCharacterUse;
                ret.confirmText.text = useText;

                ret.confirmButton.onClick.AddListener(delegate()
                {
                    foreach (CharacterModel model in characters)
                    {
                        Manager<UnitManager>.Instance.SaveTeamMember(model.Color, model);
                    }

                    handler();
                });
            }

            ret.confirmButton.interactable = teamSkillUsable;
        };


        return ret;
    }

    public void ShowConfirmButton()
    {
        // Leaves confirm as the only button; any listener added by the second Setup stays
        // attached.
        this.confirmText.text = Settings<LocaleSettings>.Instance.ElementWindowClose;

        this.cancelButton.gameObject.SetActive(false);
    }

    // Implements

    protected IEnumerator Setup(SkillWindowRenderer instance, SkillModel skill, CharacterModel[] characters, GameObject parent = null)
    {
        yield return new WaitForSeconds(0.1f);

        LocaleSettings locale = Settings<LocaleSettings>.Instance;
        String title = locale.GetDialogText("modalSkillTitle");

        instance.titleText.text = title;
        instance.skillText.text = skill.Name;
        instance.messageText.text = skill.Description;

        // Slot i uses characterContainer[i] and skillLevelTexts[i], so both arrays need at least
        // characters.Length entries.
        for (int i = 0; i < characters.Length; i++)
        {
            CharacterModel model = characters[i];
            CharacterModelObject character = GameObject.Instantiate(model.GetModelObject());

            GameObject container = instance.characterContainer[i];
            SpriteRenderer[] renderers = character.GetComponentsInChildren<SpriteRenderer>();
            Text levelText = instance.skillLevelTexts[i];

            foreach (SpriteRenderer renderer in renderers)
            {
                renderer.sortingLayerName = instance.characterLayer;
            }

            // Usable characters get the usable tint and a level label built by filling $level, so
            // level 3 supplies "3" to the short format. Unusable ones get the other tint and an
            // empty label.
            if (model.Useable)
            {
                foreach (SpriteRenderer renderer in renderers)
                {
                    renderer.color = instance.characterUseableColor;
                }

                Dictionary<string, string> levelParameters = new Dictionary<string, string>();
                levelParameters.Add("$level", model.Level.ToString());
                levelText.text = LocaleSettings.Format(locale.LocaleLevelShortFormat, levelParameters);
            }
            else
            {
                foreach (SpriteRenderer renderer in renderers)
                {
                    renderer.color = instance.characterUnusableColor;
                }

                levelText.text = String.Empty;
            }

            character.BindRuntimeModel(model);
            // Passing false keeps the figure's local position, rotation and scale, so it is placed
            // relative to the container.
            character.transform.SetParent(container.transform, false);
        }
    }
}

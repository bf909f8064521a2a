/*
 * Base for UI renderers. Create instantiates a copy of the component it is called on, optionally
 * parents it and sets its Canvas camera. It then hides the copy and returns the result of the
 * type's Initialize override. Show and Hide toggle the GameObject and raise their events.
 * Subclasses call Open to show and raise OnOpenRenderer, and Close to raise OnCloseRenderer, hide
 * and destroy.
 */
using System;
using UnityEngine;

public abstract class GameInterfaceRenderer<RendererType> : MonoBehaviour
where RendererType : GameInterfaceRenderer<RendererType>
{
    public delegate void CloseRendererHandler(RendererType renderer);
    public delegate void HideRendererHandler(RendererType renderer);
    public delegate void OpenRendererHandler(RendererType renderer);
    public delegate void ShowRendererHandler(RendererType renderer);

    public event CloseRendererHandler OnCloseRenderer;
    public event HideRendererHandler OnHideRenderer;
    public event OpenRendererHandler OnOpenRenderer;
    public event ShowRendererHandler OnShowRenderer;

    #region Base Methods

    /// <summary>
    /// Each event starts bound to Delegate.Empty, so Show, Hide, Open and Close can raise it
    /// without a null check.
    /// </summary>
    public void Awake()
    {
        OnCloseRenderer = new CloseRendererHandler(Delegate.Empty);
        OnHideRenderer = new HideRendererHandler(Delegate.Empty);
        OnOpenRenderer = new OpenRendererHandler(Delegate.Empty);
        OnShowRenderer = new ShowRendererHandler(Delegate.Empty);
    }

    public RendererType Create(GameObject parent = null, Camera camera = null)
    {
        var interfaceObject = Instantiate(this as RendererType);
        if (parent != null)
        {
            interfaceObject.transform.SetParent(parent.transform, false);
        }

        if (camera != null)
        {
            interfaceObject.GetComponent<Canvas>().worldCamera = camera;
        }

        // Hidden before Initialize, so subclass setup runs on an inactive object and Show is
        // needed to display it.
        interfaceObject.Hide();

        return interfaceObject.Initialize();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        OnShowRenderer(this as RendererType);
    }
    public void Hide()
    {
        // Relies on Unity's overloaded bool conversion, so Hide does nothing once the object has
        // been destroyed.
        if (gameObject)
        {
            gameObject.SetActive(false);
            OnHideRenderer(this as RendererType);
        }
    }

    #endregion

    #region Virtual Methods

    protected virtual RendererType Initialize()
    {
        return this as RendererType;
    }

    #endregion

    #region Protected Interfaces

    protected void Open(RendererType renderer)
    {
        Show();
        OnOpenRenderer(renderer);
    }

    /// <summary>
    /// OnCloseRenderer is raised while the object is still active, before the hide event and the
    /// destroy.
    /// </summary>
    protected void Close(RendererType renderer)
    {
        OnCloseRenderer(renderer);
        Hide();
        Destroy(renderer.gameObject);
    }

    #endregion
}

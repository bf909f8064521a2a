/*
 * Wires a ModalWindowRenderer's open and close events before opening it. The basic Open points the
 * EventManager's escape action at this modal's Close and restores the earlier action on close; the
 * overload also disables the given controls while the modal is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// モーダル開閉の補助機能を持つクラス
/// </summary>
public static class ModalWindowHelper
{
	/// <summary>
	/// モーダルを開く。EventManagerを介することでリターンキー押下時のイベントが自動でセットされる
	/// </summary>
	public static RendererType Open<RendererType>(RendererType renderer) where RendererType : ModalWindowRenderer
	{
		// Captured before opening, so each modal's close restores whatever was active before it,
		// letting stacked modals unwind one level at a time.
		var previousEscapeAction = Manager<EventManager>.Instance.CurrentEscapeAction;
		renderer.OnOpenRenderer += _ => Manager<EventManager>.Instance.OnEscapeAction(() => renderer.Close());
		renderer.OnCloseRenderer += _ => Manager<EventManager>.Instance.OnEscapeAction(previousEscapeAction);

		renderer.Open();

		return renderer;
	}

	/// <summary>
	/// モーダルを開く。EventManagerを介することでリターンキー押下時のイベントが自動でセットされる
	/// モーダル以外のコンポーネントをポインターイベントの受領を停止する
	/// </summary>
	public static RendererType Open<RendererType>(RendererType renderer, params Selectable[] components) where RendererType : ModalWindowRenderer
	{
		var states = new Dictionary<Selectable, bool>(components.Length);
		foreach (var component in components)
		{
			// States are recorded at call time, so a control that was already disabled stays
			// disabled after the modal closes.
			states[component] = component.interactable;
		}

		renderer.OnOpenRenderer += _ =>
			{
				foreach (var component in components)
				{
					component.interactable = false;
				}
			};
		renderer.OnCloseRenderer += _ =>
			{
				foreach (var component in components)
				{
					component.interactable = states[component];
				}
			};

		// These handlers are subscribed before the escape-action handlers that Open adds, so they
		// run first.
		return Open(renderer);
	}

	/// <summary>
	/// Only attaches the given handlers; it neither opens the renderer nor changes the escape
	/// action.
	/// </summary>
	public static RendererType Setup<RendererType>(RendererType renderer, GameInterfaceRenderer<ModalWindowRenderer>.OpenRendererHandler openRendererHandler, GameInterfaceRenderer<ModalWindowRenderer>.CloseRendererHandler closeRendererHandler) where RendererType : ModalWindowRenderer
	{
		renderer.OnOpenRenderer += openRendererHandler;
		renderer.OnCloseRenderer += closeRendererHandler;

		return renderer;
	}
}

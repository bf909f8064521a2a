/*
 * Shows an upload progress slider that is reset to its minimum on Start and again on every Show.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Giphy")]
public class GiphyUploadRenderer : GameInterfaceRenderer<GiphyUploadRenderer>
{
    [SerializeField]
    protected Slider uploadProgressSlider;

    public void Start()
    {
        uploadProgressSlider.value = uploadProgressSlider.minValue;
        uploadProgressSlider.gameObject.SetActive(true);

        OnShowRenderer += delegate(GiphyUploadRenderer renderer) {
            uploadProgressSlider.value = uploadProgressSlider.minValue;
        };
    }

    public void Open()
    {
        this.Open(this);
    }

    public void Close()
    {
        Close(this);
    }

    public void SetProgressValue(float progress)
    {
        // Clamps progress to 0..1 and maps it linearly onto the slider range, e.g. a range of
        // 0..100 with 0.42 gives 42 and with 1.5 gives 100.
        uploadProgressSlider.value = uploadProgressSlider.minValue + (uploadProgressSlider.maxValue - uploadProgressSlider.minValue) * Mathf.Max(0.0f, Mathf.Min(1.0f, progress));
    }
}

/*
 * A draggable slider that snaps its value to ten steps between 0.5 and 1.5, moves a marker child,
 * and notifies a shared static controller. Both dragging and resetting set the static current
 * slider, so the controller knows which slider changed.
 */
using UnityEngine;

public class MySlider : MonoBehaviour {
    [Header("Status")]
    public float value;

    public static MySlider current;
    public static ISliderController sliderController;

    const float
        minValue = 0.5f,
        maxValue = 1.5f,
        valueDiffrence = maxValue - minValue;
    const int amountOfSteps = 10;

    RectTransform marker;

    float
        halfWidth,
        positionX,
        size;

    void Start() {
        var rect = GetComponent<RectTransform>();
        marker = rect.GetChild(0).GetComponent<RectTransform>();
        size = rect.sizeDelta.x;
        halfWidth = size / 2f;
        positionX = rect.position.x;
        // The value starts at 1.0, the midpoint of the range.
        value = (minValue + maxValue) / 2f;
    }
    public void BeginDrag() {
        current = this;
        sliderController.BeginSlide();
    }
    public void Drag() {
        var position = Main.GetMouseWorldPosition();
        // For example, with a width of 200 centred at 0, a pointer at x 50 gives 0.75, which
        // rounds to 0.8 and yields a value of 1.3.
        var percentage = Mathf.Round(Mathf.Clamp01((position.x - positionX + halfWidth) / size) * amountOfSteps) / amountOfSteps;
        var newValue = minValue + percentage * valueDiffrence;
        // A drag that stays on the same step skips the marker move and the controller update.
        if (newValue == value)
            return;

        value = newValue;
        position.Set((percentage - 0.5f) * size, 0, 0);
        marker.localPosition = position;

        sliderController.UpdateSlide();
    }
    public void RestoreValue() {
        current = this;
        var newValue = (minValue + maxValue) / 2f;

        SetValue(newValue);
    }
    void SetValue(float newValue) {
        value = newValue;
        // For the reset value of 1.0, this puts the marker at the centre.
        marker.localPosition = new Vector3((newValue / 2f - 0.5f) * size, 0, 0);
        sliderController.BeginSlide();
        sliderController.UpdateSlide();
    }

    public interface ISliderController {
        void BeginSlide();
        void EndSlide();
        void UpdateSlide();
    }
}

/*
 * Drives the body-shape editor. Each skeleton bone gets one slider that widens or narrows it, and
 * a tap picks the food type. ApplyChanges stores both in Progress before opening the creature
 * editor. Start also rewrites the saved texture file from beginningTexture, so the next editor
 * begins from that image.
 */
using System.IO;
using UnityEngine;

public class BodyShapeController : MonoBehaviour, MySlider.ISliderController
{
    [Header("Requirement")]
    public Texture2D beginningTexture;
    public Transform selectionOfFoodType;
    public Transform[] skeleton;
    public Transform slidersParent;
    public GameObject sliderPrefab;

    private Transform currentBone;
    private string nameOfFoodType;

    private void Start()
    {
        // aby pouze tady stareho telefonu nezvetsoval červ
        Camera.main.aspect = 1.7777778f;
        CreateSliders();
        //tady musím vytvořit defaultní soubor textury pro editor

        if (File.Exists(Progress.TexturePath()))
            File.Delete(Progress.TexturePath());
        // beginningTexture must hold exactly 512 by Info.textureHeight pixels, because SetPixels32
        // takes the whole block at the new texture's size.
        var buffer = beginningTexture.GetPixels32();
        var texture = new Texture2D(512, Info.textureHeight);
        texture.SetPixels32(buffer);
        texture.Apply();
        var bytes = texture.EncodeToPNG();
        File.WriteAllBytes(Progress.TexturePath(), bytes);
    }

    public void ApplyChanges()
    {
        Progress.SetBodyShape(skeleton);
        // Only the exact name Plant counts; if no choice was made, nameOfFoodType is null and the
        // comparison is false.
        Progress.SetFoodType((nameOfFoodType == "Plant").ToInt());
        Scene.Load(SceneName.CreatureEditor);
    }

    public void RestoreDefault()
    {
        foreach (var slider in slidersParent.GetComponentsInChildren<MySlider>())
            slider.RestoreValue();
    }

    public void ChangeFoodType(Transform transform)
    {
        selectionOfFoodType.position = transform.position;
        nameOfFoodType = transform.name;
    }

    #region ISliderController

    /// <summary>
    /// The slider's sibling index picks the bone, so slidersParent must hold only these sliders, in
    /// the skeleton order that CreateSliders adds them.
    /// </summary>
    public void BeginSlide() => currentBone = skeleton[MySlider.current.transform.GetSiblingIndex()];

    public void EndSlide() { }

    public void UpdateSlide()
    {
        float newSizeZ = MySlider.current.value;
        // Narrowing is halved toward 1: a slider value of 0.4 becomes 0.7, values of 1 or more
        // pass unchanged, and height stays 1.
        if (newSizeZ < 1)
            newSizeZ += (1 - newSizeZ) / 2;
        currentBone.localScale = new Vector3(newSizeZ, 1, newSizeZ);
    }

    #endregion ISliderController;

    private void CreateSliders()
    {
        MySlider.sliderController = this;
        foreach (Transform bone in skeleton)
            Main.CanvasChildNew(slidersParent, sliderPrefab, new Vector2(0, bone.position.y * 1.2f));
    }
}

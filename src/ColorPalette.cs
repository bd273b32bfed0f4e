/*
 * Builds a vertical hue strip once at start and lets the user pick a shade of a chosen base hue.
 * ChangeColor takes that hue from a clicked Image and tints the preview images. While Show keeps
 * the object active, a left-button release inside a square area turns the pointer position into a
 * lighter or darker version of the hue. The result is sent to editorController under the colorId
 * given to Show, and the palette hides. Show and Hide turn editorController off and back on around
 * this.
 */
using Script.CreatureEditor;
using UnityEngine;
using UnityEngine.UI;

public class ColorPalette : MonoBehaviour
{
    public EditorController editorController;
    private int colorId;
    Color kolor = Color.red;

    void Start()
    {
        PreparePalette();

    }

    void Update()
    {
        // Update only runs between Show and Hide, so any left-button release in that time attempts
        // a pick.
        if (Input.GetMouseButtonUp(0))
        {
            ChooseColor();
        }
    }

    public void ChangeColor(Image obrazek)
    {
        kolor = obrazek.color;
        Transform kolejka = this.transform.GetChild(0);
        // Children 1 to 17 of the first child are tinted and keep their own alpha; child 0 is left
        // alone, so at least 18 children are needed.
        for (int i = 1; i < 18; i++)
        {
            Image image = kolejka.GetChild(i).GetComponent<Image>();
            image.color = new Color(kolor.r, kolor.g, kolor.b, image.color.a);
        }
    }

    private void ChooseColor()
    {
        var point = WskazanyPunkt() * 1.1111112f;
        float radius = 4.68f;
        float quotient = 0.055555556f;

        // A release outside ±4.68 on either scaled axis leaves the palette open.
        if (point.x < -radius || point.x > radius || point.y < -radius || point.y > radius)
            return;

        float r = 1 - (Zaokraglanie((point.x + radius) / (radius * 2), quotient));
        float y = (Zaokraglanie((point.y + radius) / (radius * 2), quotient));
        byte[] kolorek =
        {
            (byte)(kolor.r * 255),
            (byte)(kolor.g * 255),
            (byte)(kolor.b * 255)
        };

        for (int i = 0; i < 3; i++)
        {
            byte wartosc = (byte)(255 - kolorek[i]);
            // Each channel moves toward 255 by r, then is scaled by y. Example: red (255,0,0) with
            // r = 0.5 and y = 1 gives green and blue 255 × 0.5 = 127.5, cast to 127; a y below 1
            // darkens all three.
            kolorek[i] = (byte)((kolorek[i] + wartosc * r) * y);
        }
        Color32 result = new Color32(kolorek[0], kolorek[1], kolorek[2], 255);
        editorController.ChooseColor(colorId, result);
        
        Hide();
    }

    private void Hide()
    {
        gameObject.SetActive(false);
        editorController.enabled = true;
    }

    private void PreparePalette()
    {
        Transform palette = this.transform.GetChild(1);
        GameObject stamp = palette.GetChild(0).gameObject;
        
        byte[] color = new byte[3];
        color[0] = 255;

        float quotient = 0.0917647f;
        Vector2 quoter = new Vector2(0, -4.68f + quotient * 0.5f);

        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 17; j++)
            {
                Transform kolor = Instantiate(stamp, Vector2.zero, Quaternion.identity).transform;
                kolor.SetParent(palette);
                kolor.localScale = Vector2.one;
                // 102 swatches × 0.0917647 ≈ 9.36 span y upward from -4.68, each centred half a
                // step in.
                kolor.localPosition = quoter + new Vector2(0f, i * quotient * 17 + j * quotient);
                kolor.name = "Kolor";
                
                if (i == 0)
                {
                    // Each of the six runs changes one channel by 15 per swatch, and 17 × 15 =
                    // 255. The strip walks red, yellow, green, cyan, blue, magenta and ends back
                    // on (255,0,0); the first swatch is (255,15,0).
                    color[1] += 15;
                }
                else if (i == 1)
                {
                    color[0] -= 15;
                }
                else if (i == 2)
                {
                    color[2] += 15;
                }
                else if (i == 3)
                {
                    color[1] -= 15;
                }
                else if (i == 4)
                {
                    color[0] += 15;
                }
                else if (i == 5)
                {
                    color[2] -= 15;
                }
                kolor.GetComponent<Image>().color = new Color32(color[0], color[1], color[2], 255);
            }
        }

        // The template is removed after cloning, so only the swatches stay under the palette.
        Destroy(stamp);
    }

    public void Show(int colorId)
    {
        this.colorId = colorId;
        gameObject.SetActive(true);
        editorController.enabled = false;
    }

    Vector3 WskazanyPunkt()
    {
        Vector3 mysz = Input.mousePosition;
        mysz.z = -10;
        Vector3 punktNaEkranie = Camera.main.ScreenToWorldPoint(mysz);
        return new Vector3(punktNaEkranie.x, punktNaEkranie.y, 0f);
    }

    /// <summary>
    /// Counts whole steps by repeated subtraction and divides by 17. Example: 0.3 with steps of
    /// 0.0556 fits 5 steps and returns 5/17 ≈ 0.29.
    /// </summary>
    float Zaokraglanie(float liczba, float wartosc)
    {
        float steps = 0;
        while (liczba >= wartosc)
        {
            liczba -= wartosc;
            steps += 1;
        }
        return steps / 17;
    }
}

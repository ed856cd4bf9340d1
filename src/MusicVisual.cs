/*
 * Draws a bar visual of the background music. Awake creates barCount copies of musicBarObject side
 * by side, rotated 90 degrees and at zero scale; each frame Visulization reads a 64-band spectrum
 * from SoundManager's background music source and sets each bar's length and colour from its band.
 * HSVtoRGB turns hue, saturation and value into a Color.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicVisual : MonoBehaviour
{
    public GameObject musicBarObject;
    [Range(0, 10)]
    public float colorMultiplyer = 1;
    [Range(0, 1)]
    public float s = 1;
    [Range(0, 1)]
    public float v = 1;
    /// <summary>
    /// Must stay at or below 64, the spectrum size each bar indexes.
    /// </summary>
    public int barCount = 40;

    private AudioSource curAudioSource;

    public GameObject[] barsSprites;

    void Awake()
    {
        barsSprites = new GameObject[barCount];

        for (int i = 1; i <= barCount; i++)
        {
            GameObject barObject = Instantiate(musicBarObject);
            barObject.transform.SetParent(transform);
            barObject.transform.localScale = new Vector3(0, 0, 0);
            barObject.transform.localEulerAngles = new Vector3(0, 0, 90);

            float oneStepLen = 15;
            // Bars sit 15 apart, centred by integer barCount / 2; with 40 bars they run from -285
            // to 300.
            barObject.transform.localPosition = new Vector3(oneStepLen * (i - barCount / 2), 0, 0);
            barsSprites[i - 1] = barObject;
        }
    }

    // Use this for initialization
    void Start()
    {
        curAudioSource = SoundManager.Instance.getBgMusicAudio();
    }

    // Update is called once per frame
    void Update()
    {
        Visulization();
    }

    void Visulization()
    {
        // GetSpectrumData needs a power-of-two length of at least 64; 64 also bounds barCount.
        float[] spectrum = new float[64]; //为频谱分配64个频带

        curAudioSource.GetSpectrumData(spectrum, 0, FFTWindow.Triangle);
        for (int i = 0; i < barCount; i++)
        {
            // A band of 0.05 gives a bar length of 0.5, and its hue is the band times
            // colorMultiplyer.
            float size = spectrum[i] * 10;
            barsSprites[i].transform.localScale = new Vector3(size, 0.2f, 1);
            barsSprites[i].GetComponent<Image>().color = HSVtoRGB(spectrum[i] * colorMultiplyer, s, v, 1);
        }

    }

    public static Color HSVtoRGB(float hue, float saturation, float value, float alpha)
    {
        //修复数值基本上保证在值范围内
        while (hue > 1) { hue--; }
        // Out-of-range inputs are wrapped in whole steps of 1, so 1.3 becomes 0.3 and -0.2 becomes
        // 0.8.
        while (hue < 0) { hue++; }
        while (saturation > 1) { saturation--; }
        while (saturation < 0) { saturation++; }
        while (value > 1) { value--; }
        while (value < 0) { value++; }

        //修复数值在边缘时的误差  （防止当得到最后单位的矩阵正好在边缘上的数值时 造成的黑点）
        if (hue > 0.999f) { hue = 0.999f; }
        if (hue < 0.001f) { hue = 0.001f; }
        if (saturation > 0.999f) { saturation = 0.999f; }
        // Near-zero saturation returns a grey of the value with alpha 1, ignoring the alpha
        // argument.
        if (saturation < 0.001f) { saturation = 0.001f; return new Color(value, value, value); }
        if (value > 0.999f) { value = 0.999f; }
        if (value < 0.001f) { value = 0.001f; }

        float H = (hue * 6);     // H是从0到5.99...之间的数
        if (H == 6) { H = 0; }   //修复色相为1的值
        int I = (int)H; //非负的最小整数赋给I
        float rgb1 = value * (1 - saturation);
        float rgb2 = value * (1 - saturation * (H - I));
        float rgb3 = value * (1 - saturation * (1 - (H - I)));

        switch (I)
        {
            case 0: return new Color(value, rgb3, rgb1, alpha);
            case 1: return new Color(rgb2, value, rgb1, alpha);
            case 2: return new Color(rgb1, value, rgb3, alpha);
            case 3: return new Color(rgb1, rgb2, value, alpha);
            case 4: return new Color(rgb3, rgb1, value, alpha);
            default: return new Color(value, rgb1, rgb2, alpha);
        }
    }
}

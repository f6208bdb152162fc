/*
 * Runs one player's tooltip from that player's state and win events: it shows the state or bet
 * formula text and animates lights, the formula's size and colour, and stars flying to a target.
 * Initialize must be called first, since it sets Index and the star target and binds the events. A
 * win plays three chained segments on the inherited Path: two seconds of alternating light
 * sprites, one second of flashing while the amount counts up, then a scale and colour pulse that
 * launches the stars once. Overlay fades run as one restartable coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolreTec;
using ZalmeNo.Base;
using ZalmeNo.Path;
using FruitSlots._SRC;
using FruitSlots._SRC.Data;
using CyroTro.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TooltipController : MonoBehaviourExt, IIndexed
{
    public int Index { get; set; }

    #region Utils

    [SerializeField] private float speed;
    [SerializeField] private float time;
    [SerializeField] private float starDelay;

    [SerializeField] private Image blackForeground;
    [SerializeField] private TMP_Text formulaText;

    [SerializeField] private RectTransform startPoint;
    [SerializeField] private StarController starPrefab;
    List<StarController> stars = new List<StarController>();

    [SerializeField] private AnimationCurve speedCurve;
    [SerializeField] private AnimationCurve scaleCurve;
    [SerializeField] private AnimationCurve scaleCurveLight;

    [SerializeField] private Gradient gradient;

    [SerializeField] private Image[] lights;

    [SerializeField] private Color blackTextColor;

    #endregion

    /// <summary>
    /// Set when stars launch during a win animation and cleared when that animation's last segment
    /// ends, so each win fires one volley.
    /// </summary>
    private bool isStarShoot;
    private int _currentIndex;
    private RectTransform _targetTransform;

    public void Initialize(int index, RectTransform target)
    {
        Index = index;
        _targetTransform = target;

        Model.EventManager.AddAction<EFruitPlayerStatus>($"OnP{Index}FSMStateChanged", ChangeState);
        Model.EventManager.AddAction<int, uint, int, long>($"OnP{Index}ShowTooltip", ShowTooltip);

        OffLights();
    }

    private void OffLights()
    {
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].color = Color.clear;
        }

        lightImage.color = new Color(1, 1, 1, 0.1f);
        lightImage.sprite = lightsSprites[3];
    }

    private void IdleLightsAnim()
    {
        // PingPong over 0.5 repeats every second and is above 0.25 for its middle half, so even
        // and odd lights swap every half second.
        int off = Mathf.PingPong(Time.time, 0.5f) > 0.25f ? 1 : 0;
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].color = i % 2 == off ? Color.white : Color.clear;
        }
    }

    private readonly Color _colorA = new Color(1, 1, 1, 1), _colorB = new Color(1, 1, 1, 0);

    private IEnumerator SpinLightsAnim()
    {
        // Goes twice round the ring: with 8 lights, that is 16 steps of 0.05 s, each moving the
        // single lit light one place back and wrapping from 0 to the last.
        for (int j = 0; j < lights.Length * 2; j++)
        {
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].color = i == _currentIndex ? _colorA : _colorB;
            }

            yield return new WaitForSeconds(0.05f);
            _currentIndex--;
            if (_currentIndex < 0)
            {
                _currentIndex = lights.Length - 1;
            }
        }
    }

    [SerializeField] private Sprite[] lightsSprites;
    [SerializeField] private Image lightImage;

    private void PlayAnim(long winValue)
    {
        string defText = formulaText.text;

        formulaText.text = defText + " " + GameUtils.FormatValue(0);

        lightImage.color = new Color(1, 1, 1, 0.5f);

        var path = EasingPath.EasingLinear(new CPath(), 2, 0, 2, t =>
        {
            int i = (Mathf.FloorToInt(t % 1f * lights.Length) + lights.Length / 2) % lights.Length;
            // t runs from 0 to 2 over two seconds, so the sprite flips between the first two every
            // half second.
            lightImage.sprite = Mathf.FloorToInt(t % 1f * 2f) == 0 ? lightsSprites[0] : lightsSprites[1];
        });

        path = EasingPath.EasingLinear(path, 1, 0, 1, t =>
        {
            // PingPong of 7t crosses 0.5 every seventh of a second, so the sprite flashes quickly
            // across this one-second segment.
            bool t1 = Mathf.PingPong(Mathf.Clamp01(t) * 7f, 1f) > 0.5f;
            lightImage.sprite = t1 ? lightsSprites[2] : lightsSprites[3];
            // The amount stays at zero for the first half, then rises linearly: a win of 1000
            // shows 500 at t = 0.75.
            float v = Mathf.Clamp01((t - 0.5f) / 0.5f);
            var lerp = (long)(winValue * (double)v);
            formulaText.text = $"{defText} {GameUtils.FormatValue(lerp)}";
        });

        // starDelay is compared with this segment's 0 to 1 progress, not with seconds.
        Path = EasingPath.EasingLinear(path, time, 0, 1, t =>
        {
            if (t > starDelay && !isStarShoot)
            {
                isStarShoot = true;
                for (int i = 0; i < 3; i++)
                {
                    // Three stars start, each after its own random delay of up to half a second.
                    StartCoroutine(PlayAnimCoroutine(Random.Range(0f, 0.5f)));
                }
            }

            formulaText.transform.localScale = Vector3.one * scaleCurve.Evaluate(t);
            formulaText.color = gradient.Evaluate(t);
        }).Action(() => { isStarShoot = false; });
    }

    private IEnumerator PlayAnimCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        Vector3 startPos = startPoint.position;
        Vector3 targetPos = _targetTransform.position;

        // Reuses an inactive star if there is one; otherwise a new one is created under this
        // object's parent and added to the pool.
        StarController star = stars.FirstOrDefault(b => !b.gameObject.activeSelf);
        if (star == null)
        {
            star = Instantiate(starPrefab, this.transform.parent);
            stars.Add(star);
        }

        star.ChangeActive(true);

        //Random control point for fluid movement
        Vector3 controlPoint = (startPos + targetPos) / 2 + Vector3.up * Random.Range(-3, 3) +
                               Vector3.right *
                               (startPos.y < targetPos.y ? Random.Range(-1f, -3f) : Random.Range(1f, 3f));
        // The vertical offset uses the int overload of Random.Range, giving whole steps from -3 to
        // 2. The sideways offset bows left when the target is above the start and right otherwise.
        star.SetControlPoint(controlPoint);

        float t = 0;
        float elapsedTime = 0;
        // The star finishes only when speedCurve returns at least 1, so the curve must reach 1;
        // speed scales how fast the curve is read.
        while (t < 1)
        {
            // Calculate the interpolation value based on the animation curve
            elapsedTime += Time.deltaTime * speed;
            t = speedCurve.Evaluate(elapsedTime);
            star.UpdatePosition(startPos, targetPos, t);

            yield return null;
        }
        
        star.ChangeActive(false);
    }

    private void ScaleTextLight()
    {
        // Skips the pulse while another path, such as a win animation, is playing, so a state
        // change does not cut it short.
        if (Path.IsPlaying)
        {
            return;
        }

        EasingPath.EasingLinear(Path, 0.4f, 0f, 1f, t => { formulaText.transform.localScale = Vector3.one * scaleCurveLight.Evaluate(t); });
    }

    private void SetDark(bool value, bool blackText)
    {
        // Stops any fade still running, so two fades never write the colours at once.
        if (darkCoroutine != null)
        {
            StopCoroutine(darkCoroutine);
            darkCoroutine = null;
        }

        darkCoroutine = StartCoroutine(SetDarkCoroutine(value, blackText));
    }

    private Coroutine darkCoroutine = null;

    private IEnumerator SetDarkCoroutine(bool value, bool blackText)
    {
        Color initColor = blackForeground.color;
        Color textInitColor = formulaText.color;

        // Fades from the current colours at three units per second, so in about a third of a
        // second; Color.Lerp clamps the overshoot on the last frame.
        Color targetColor = value ? new Color(0, 0, 0, 0.85f) : Color.clear;
        Color targetTextColor = blackText ? blackTextColor : Color.white;
        float t = 0f;
        while (t <= 1f)
        {
            t += Time.deltaTime * 3;
            blackForeground.color = Color.Lerp(initColor, targetColor, t);
            formulaText.color = Color.Lerp(textInitColor, targetTextColor, t);
            yield return null;
        }
    }

    private void ShowTooltip(int betCount, uint betCost, int multi, long win)
    {
        if (win <= 0)
        {
            formulaText.text = "NO WIN";
            return;
        }

        // A negative bet count marks a win with no formula. Otherwise the text reads like 5*100*3=
        // and PlayAnim appends the counted amount.
        if (betCount < 0)
        {
            formulaText.text = "LUCKY !!!";
        }
        else
        {
            formulaText.text = $"{betCount}*{betCost}*{multi}=";
        }

        PlayAnim(win);
    }

    private void ChangeState(EFruitPlayerStatus status)
    {
        switch (status)
        {
            case EFruitPlayerStatus.Play:
                SetDark(false, false);
                ScaleTextLight();
                formulaText.text = "Playing";
                break;
            case EFruitPlayerStatus.Ready:
                OffLights();
                ScaleTextLight();
                SetDark(true, true);
                formulaText.text = "Wait Bet";
                break;
            case EFruitPlayerStatus.Wait:
                OffLights();
                ScaleTextLight();
                SetDark(true, false);
                formulaText.text = "Waiting";
                break;
            // Hilo only turns the lights off, and WaitNextRound changes nothing, so the last text
            // and overlay stay.
            case EFruitPlayerStatus.Hilo:
                OffLights();
                break;
            case EFruitPlayerStatus.WaitNextRound:
                break;
        }
    }

    [OnDestroy]
    private void UnBinds()
    {
        Model.EventManager.RemoveAction<EFruitPlayerStatus>($"OnP{Index}FSMStateChanged", ChangeState);
        Model.EventManager.RemoveAction<int, uint, int, long>($"OnP{Index}ShowTooltip", ShowTooltip);
    }
}

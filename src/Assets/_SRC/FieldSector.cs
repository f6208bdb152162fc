/*
 * Renders one board sector: a fruit icon or a lucky background, an optional multiplier label,
 * markers for the players who bet on it, and highlight and win effects. Effects run as CPath
 * tweens stored in Path. They drive glow and shine parameters on a material copy made in Start,
 * and scale the icon around _targetScale. The reset, highlight and win calls read currentType,
 * IsLucky and _targetScale, which Initialize sets.
 */
using System;
using FruitSlots._SRC.Data;
using ZalmeNo.Base;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ZalmeNo.Path;

namespace FruitSlots._SRC
{
    public class FieldSector : MonoBehaviourLight
    {
        [SerializeField] private Image[] playerPlaces;
        [SerializeField] private Image icon;
        [SerializeField] private Image frame;
        [SerializeField] private Image background;
        [SerializeField] private GameObject luckyText;
        [SerializeField] private TMP_Text coefText;
        [SerializeField] private Animator animator;
        
        [SerializeField] private SectorConfig sectorConfig;
        public bool IsLucky;
        private Material _material;

        private readonly List<int> _activePlayers = new();
        public EFruitsType currentType;

        /// <summary>
        /// Icon scale that every tween returns to or multiplies: 1, or 0.85 when a multiplier label
        /// is shown.
        /// </summary>
        private Vector3 _targetScale;
        void Start()
        {
            // Copying the material lets this sector change its shader parameters without affecting
            // other images that share the original.
            _material = new Material(background.material);
            background.material = _material;
        }

        public void SetHighlight(bool value)
        {
            // true runs a one-second highlight; false does a full ResetThis.
            if (value)
            {
                Highlight(1f);
            }
            else
            {
                ResetThis();
            }
        }

        public void Initialize(EFruitsType type, int coef)
        {
            _targetScale = Vector3.one;
            // Only coefficients above 1 get a label; for example, 3 shows "x3" and shrinks the
            // icon to 0.85, while 0 and 1 leave the label hidden and the icon at full scale.
            if (coef > 1)
            {
                coefText.text = "x" + coef;
                _targetScale = Vector3.one * 0.85f;
                coefText.gameObject.SetActive(true);
            }

            icon.transform.localScale = _targetScale;
            
            currentType = type;
            // A type whose index falls inside SectorSprites just gets that sprite. Any other type
            // must be one of the two lucky types, which hide the icon and show the lucky text;
            // otherwise an exception is thrown.
            if (sectorConfig.SectorSprites.Length > (int)type)
            {
                icon.sprite = sectorConfig.SectorSprites[(int)type];
                return;
            }
                
            switch (type)
            {
                case  EFruitsType.LuckyBlue:
                    IsLucky = true;
                    luckyText.SetActive(true);
                    icon.gameObject.SetActive(false);
                    background.sprite = sectorConfig.BlueLuckyBack;
                    break;
                case  EFruitsType.LuckyPurple:
                    IsLucky = true;
                    luckyText.SetActive(true);
                    icon.gameObject.SetActive(false);
                    background.sprite = sectorConfig.PurpleLuckyBack;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public void AddPlayer(int id)
        {
            // Ids are kept unique and sorted, then drawn into slots in order using sprite id - 1.
            // Ids therefore start at 1, and their count must not exceed playerPlaces. Adding 3
            // then 1 puts sprite 0 in slot 0 and sprite 2 in slot 1.
            if (!_activePlayers.Contains(id))
            {
                _activePlayers.Add(id);
            }
            _activePlayers.Sort();
            
            for (int i = 0; i < _activePlayers.Count; i++)
            {
                playerPlaces[i].enabled = true;
                playerPlaces[i].sprite = sectorConfig.PlayerSprites[_activePlayers[i] - 1 ];
            }
        }

        private void ClearPlayers()
        {
            _activePlayers.Clear();
            foreach (var image in playerPlaces)
            {
                image.enabled = false;
            }
        }

        public void RemovePlayer(int id)
        {
            _activePlayers.Remove(id);
            _activePlayers.Sort();
            // Every slot is hidden before redrawing, so the slot freed by the removal goes blank;
            // removing an absent id just redraws.
            foreach (var image in playerPlaces)
            {
                image.enabled = false;
            }
            
            for (int i = 0; i < _activePlayers.Count; i++)
            {
                playerPlaces[i].enabled = true;
                playerPlaces[i].sprite = sectorConfig.PlayerSprites[_activePlayers[i]-1 ];
            }
        }

        public void ResetThis()
        {
            // Clears any running tween and drops the win animation and colors. It then tweens the
            // icon from its current scale back to _targetScale over 0.2 seconds and resets shader
            // shine and glow to their curve start values.
            Path?.Clear();
            animator.SetBool("IsWin", false);
            frame.sprite = sectorConfig.NormalFrame;
            frame.color = sectorConfig.DefaultSectorColor;
            background.color = sectorConfig.DefaultSectorColor;
            var initScale = icon.transform.localScale;
            Path = new CPath().EasingLinear(0.2f, 0, 1, _ =>{
                icon.transform.localScale = Vector3.Lerp(initScale, _targetScale, _)  ;
            });
            
            _material.SetColor("_ShineColor", sectorConfig.ShineColor.Evaluate(0));
            _material.SetFloat("_Glow", sectorConfig.HighlightGlowEffect.Evaluate(0));

            switch (currentType)
            {
                case EFruitsType.LuckyBlue:
                    background.sprite = sectorConfig.BlueLuckyBack;
                    break;
                case EFruitsType.LuckyPurple:
                    background.sprite = sectorConfig.PurpleLuckyBack;
                    break;
                default:
                    background.sprite = sectorConfig.NormalBackground;
                    break;

            }
        }

        public void Highlight(float? time = null)
        {
            // Glow and icon scale follow config curves over the given time or the config default.
            // At the end the frame returns to normal, and so does the background for non-lucky
            // sectors.
            Path = new CPath().EasingLinear(time ?? sectorConfig.Time, 0, 1, _ => 
            {
                _material.SetFloat("_Glow",sectorConfig.HighlightGlowEffect.Evaluate(_));
                icon.transform.localScale = _targetScale * sectorConfig.IconScale.Evaluate(_);
            })
                .Action(() =>
                {
                    frame.sprite = sectorConfig.NormalFrame;
                    if (IsLucky)
                    {
                        return;
                    }
                    background.sprite = sectorConfig.NormalBackground;
                });
        }

        public void Forever()
        {
            // Lucky sectors swap to their lucky win backgrounds; other sectors start the
            // animator's win state and get the win background.
            frame.sprite = sectorConfig.WinFrame;

            switch (currentType)
            {
                case EFruitsType.LuckyBlue:
                    background.sprite = sectorConfig.BlueLuckyWin;
                    break;
                case EFruitsType.LuckyPurple:
                    background.sprite = sectorConfig.PurpleLuckyWin;
                    break;
                default:
                    animator.SetBool("IsWin", true);
                    background.sprite = sectorConfig.WinBackground;
                    break;
                
            }
             
            // Over WinTime the shine and icon scale follow their win curves, while frame and
            // background fade from the highlight color to the default color.
            Path = new CPath(true).EasingLinear(sectorConfig.WinTime, 0, 1, _ =>
                {
                    
                    _material.SetColor("_ShineColor", sectorConfig.ShineColor.Evaluate(_));
                    _material.SetFloat("_ShineLocation", sectorConfig.ShineLocation.Evaluate(_));
                    icon.transform.localScale = _targetScale * sectorConfig.WinIconScale.Evaluate(_);
                    frame.color = Color.Lerp(sectorConfig.HighlightSectorColor, sectorConfig.DefaultSectorColor, _);
                    background.color = Color.Lerp(sectorConfig.HighlightSectorColor, sectorConfig.DefaultSectorColor, _);
                });
        }
    }
}

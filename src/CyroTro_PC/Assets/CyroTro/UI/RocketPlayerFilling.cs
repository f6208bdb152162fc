/*
 * Shows the panel group matching a player's state and fades the canvas group out and back in when
 * the matched group changes. SetState takes the first item whose list holds the state and builds a
 * new path of steps. First comes a close fade, then a step that deactivates all panels and
 * activates each panel listing the state, then an open fade. A state that matches no item fades
 * out and leaves all panels hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTro.Game;
using ZalmeNo.Base;
using ZalmeNo.Path;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Tools.Anims.VFX;

namespace CyroTro.UI.Players
{
    public class RocketPlayerFilling : MonoBehaviourLight, IPlayerStateSubscriber
    {
        [SerializeField]
        private List<PilotPlayerStatusFillingData> items;
        public AnimationCurve openAnim;
        public AnimationCurve closeAnim;
        public float timeAnim;
        public CanvasGroup alpha; 
        
        public void SetState(EPilotPlayerStateType panelType)
        {
            var f = items.FirstOrDefault(t => t.types.Contains(panelType));
            List<EPilotPlayerStateType> newTypes = f?.types;
            // This compares references, so two states listed in one item's list trigger no new
            // animation.
            if (_currentTypes == newTypes)
            {
                return;
            }

            Path = CPath.Create();
            if (_currentTypes != null)
            {
                AnimClose();
            }
            
            Path.Action(() =>
            {
                OpenPanel(panelType);
            });
            if (newTypes != null)
            {
                AnimOpen();
            }

            _currentTypes = newTypes;
        }

        private void OpenPanel(EPilotPlayerStateType panelType)
        {
            foreach (var data in items)
            {
                data.Close();
            }
            foreach (var data in items)
            {
                if (data.types.Contains(panelType))
                {
                    data.Open();
                }
            }
        }

        private void AnimOpen()
        {
            // Both fades drive t from 0 to 1 over timeAnim, and the chosen curve decides whether
            // alpha rises or falls.
            EasingPath.EasingLinear(Path, timeAnim, 0, 1, f =>
            {
                SetAlpha(openAnim.Evaluate(f));
            });
        }
        
        private void AnimClose()
        {
            EasingPath.EasingLinear(Path, timeAnim, 0, 1, f =>
            {
                SetAlpha(closeAnim.Evaluate(f));
            });
        }

        private void SetAlpha(float value)
        {
            alpha.alpha = value;
        }

        /// <summary>
        /// This starts as an empty list that no item shares, so the first SetState always adds the
        /// close fade, even before anything has been shown.
        /// </summary>
        List<EPilotPlayerStateType> _currentTypes = new List<EPilotPlayerStateType>();
        
        #region SUBS

        [Serializable]
        class PilotPlayerStatusFillingData
        {
            public List<EPilotPlayerStateType> types;
            public GameObject panel;
            public Image  image;
            public Color color;

            public void Open()
            {
                panel.SetActive(true);
                image.color = color;
            }

            public void Close()
            {
                panel.SetActive(false);
            }
        }
        #endregion
    }
}

/*
 * Abstract base for a numeric text that counts toward a target, with scale and colour pulse
 * animations. Subclasses supply how text and colour are written and which transform scales.
 * SetTextAnim, SetHardText and ResetText assign a new Path and keep _currentValue, _goalValue and
 * AnimDone consistent. SetAfterPath queues a hard set behind the current Path.
 */
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Path;
using ZalmeNo.Tools;
using UnityEngine;

namespace CyroTro.UI
{
    public abstract class ARocketTextAnimCounter : MonoBehaviourExt
    {
        public bool AnimDone { get; private set; } = true;
        public Color colorAnim = Color.white;

        private long _currentValue;
        private long _goalValue;

        private string _currencyFormat = "";

        private CPath _colorPath;
        private Transform _textTransform;

        protected abstract void SetText(string text);
        protected abstract void SetColor( Color clr );
        protected abstract Color GetColor();
        protected abstract Transform GetTextTransform();

        [OnStart]
        protected void StartThis()
        {
            AnimDone = true;
            
            _textTransform = GetTextTransform();
        }
        
        public void SetTextAnim( float time, long to, string currency = null, float delay = 0 )
        {
            if (currency != null)
                _currencyFormat = currency;

            // A call with the current goal returns early, even after storing a new currency, so a
            // new format shows only on the next value change.
            if( _goalValue == to )
                return;

            AnimDone = false;

            _goalValue = to;

            Path = CPath.Create();

            // Counts linearly from the last shown value after the delay, truncating each step to
            // long. The final action writes the exact goal so that truncation never leaves it
            // short.
            EasingPath.EasingLinear( Path.Wait( delay ), time, _currentValue, to, f =>
            {
                _currentValue = (long)f;

                SetText( SolreTec.GameUtils.GetFormattedValueString( _currentValue, _currencyFormat ) );
            } ).Action(() =>
            {
                SetText( SolreTec.GameUtils.GetFormattedValueString( _goalValue, _currencyFormat ) );
                AnimDone = true;
            } );
        }

        public void ScaleAnim(float timeIn, float timeOut, float wait, float scale )
        {
            // Bounces from 1 to scale over timeIn, then makes three pulses, each a third of wait,
            // between scale and 10% above it, and returns to 1 over timeOut. For scale 1.2 it goes
            // 1, 1.2, 1.32, 1.2, 1.32, 1.
            EasingPath.EasingLinear( EasingPath.EasingLinear( EasingPath.EasingLinear( EasingPath.EasingLinear( EasingPath.EasingBounceEaseIn(
                CreateNewPath(), timeIn, 1f, scale,
                f => _textTransform.localScale = new Vector3( f, f, 1f ) ), wait * 0.33f, scale, scale * 1.1f,
                f => _textTransform.localScale = new Vector3( f, f, 1f ) ), wait * 0.33f, scale * 1.1f, scale,
                f => _textTransform.localScale = new Vector3( f, f, 1f ) ), wait * 0.33f, scale, scale * 1.1f,
                f => _textTransform.localScale = new Vector3( f, f, 1f ) ), timeOut, scale * 1.1f, 1f,
                f => _textTransform.localScale = new Vector3( f, f, 1f ) );
        }

        public void ColorAnim(float time)
        {
            Color startColor = Color.white;

            // Any earlier colour path is cleared. The start colour is read when the new path
            // begins, eased toward colorAnim over 40% of the time, held for 20%, and eased back
            // over the last 40%.
            _colorPath?.Clear();

            _colorPath = EasingPath.EasingCircEaseIn( EasingPath.EasingCubicEaseOut( CreateNewPath().Action( () => startColor = GetColor() ), time * .4f, 0f, 1f, f => SetColor( Color.Lerp( startColor, colorAnim, f ) ) ).Wait( time * .2f ), time * .4f, 1f, 0f, f => SetColor( Color.Lerp( startColor, colorAnim, f ) ) );
        }

        public void ResetText()
        {
            _goalValue = 0;
            _currentValue = 0;
            SetText( "" );
            Path = CPath.Create();
            AnimDone = true;
        }

        public void SetFormat(string currency)
        {
            _currencyFormat = currency;
        }

        public void SetHardText(long to)
        {
            Path = CPath.Create();
            AnimDone = true;
            _currentValue = to;
            _goalValue = to;
            SetText( SolreTec.GameUtils.GetFormattedValueString( _currentValue, _currencyFormat ) );
        }

        public void SetAfterPath(long to)
        {
            // With no Path the value is set at once, otherwise the set is appended so it lands
            // after the current path's steps.
            if( Path == null )
            {
                SetHardText( to );
                return;
            }
            
            Path.Action( () => SetHardText(to) );
        }
    }
}

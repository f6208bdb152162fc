/*
 * Forwards each key press from the keyboard manager into a TextMeshPro input field as an event,
 * then forces its label to redraw.
 */
using TMPro;
using UnityEngine;

namespace Assets.OnScreenKeyboard.Scripts
{
    public class KeyboardInputAdapter : MonoBehaviour
    {
        [SerializeField] private string _field = "Input";
        [SerializeField] private TMP_InputField _textInput;
        [SerializeField] private KeyboardManagerScript _keyboardManager;

        private void Awake()
        {
            // _keyboardManager and _textInput must be assigned before Awake runs.
            _keyboardManager.OnKeyPressed.AddListener(keyDetails =>
            {
                _textInput.ProcessEvent(keyDetails.AsEvent());
                _textInput.ForceLabelUpdate();
            });
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace SummonersLeague
{
    /// <summary>
    /// Shows a number: the image takes the number's sprite, the text its digits; either may be unset.
    /// </summary>
    public class SpriteNumbers : MonoBehaviour
    {
        [SerializeField]
        protected Image numberImage;
        [SerializeField]
        protected Text numberText;

        public void SetNumber(uint number)
        {
            Sprite sprite;
            if (numberImage != null && ResourceManager.Instance.ManaNumberSprites.TryGetValue((int)number, out sprite))
                numberImage.sprite = sprite;
            if (numberText != null)
                numberText.text = number.ToString();
        }
    }
}

/*
 * Shows an arrow sprite and a colour sprite on two child objects. The indices are read again every
 * frame, so new field values show on the next Update. An index of -1 or one past the end clears
 * the sprite.
 */
using UnityEngine;

namespace Assets.GGJ16 {
    public class SpellIndicator : MonoBehaviour {
        public Sprite[] arrows;

        public Sprite[] colours;

        public GameObject arrowChild;

        public GameObject colourChild;

        public int arrow = -1;

        public int colour = -1;

        void Start() {
            
        }

        void Update()
        {
            SetSprite(arrowChild, arrow, arrows);
            SetSprite(colourChild, colour, colours);
        }

        private void SetSprite(GameObject gameObj, int spriteIndex, Sprite[] spriteArray)
        {
            var child = gameObj.GetComponent<SpriteRenderer>();
            // With 4 arrows, index 3 shows the last one, while 4 or -1 clears the sprite.
            if (spriteIndex > -1 && spriteIndex < spriteArray.Length)
            {
                child.sprite = spriteArray[spriteIndex];
            }
            else
            {
                child.sprite = null;
            }
        }
    }
}

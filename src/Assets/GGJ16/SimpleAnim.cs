/*
 * Cycles a SpriteRenderer through frames, spending at least delay seconds on each. Once Die is
 * called, it shows deathSprite and stops animating for good.
 */
using UnityEngine;

namespace Assets.GGJ16 {
    public class SimpleAnim : MonoBehaviour {
        public Sprite[] frames;

        public Sprite deathSprite;

        public int frame;

        public float delay;

        public float currentInterval;

        private bool dead = false;

        void Start() {
            frame = 0;
            currentInterval = delay;
            // Start needs at least one frame.
            GetComponent<SpriteRenderer>().sprite = frames[0];
        }

        void Update() {
            if (dead) {
                return;
            }

            // Overshoot is discarded on reset, so each frame lasts at least delay seconds,
            // slightly longer in practice.
            currentInterval -= Time.deltaTime;
            if (currentInterval < 0f) {
                currentInterval = delay;
                AdvanceFrame();
            }
        }

        void AdvanceFrame() {
            // Wraps around: with 4 frames, frame 3 is followed by 0.
            frame = (frame + 1) % frames.Length;
            GetComponent<SpriteRenderer>().sprite = frames[frame];
        }

        public void Die() {
            dead = true;
            GetComponent<SpriteRenderer>().sprite = deathSprite;
        }
    }
}

/*
 * Moves an enemy toward lower z every frame until Die or Damage is called. Either call stops the
 * idle sound, destroys the child objects (the spell indicator that SpawnManager attaches) and
 * starts a countdown. The enemy then fades out and destroys itself. Die fades only the alpha and
 * plays the death sound. Damage plays no sound and tints the sprite red as it fades.
 */
using UnityEngine;

namespace Assets.GGJ16 {
    public class Enemy : MonoBehaviour {
        void Start() {
            // do nothing.
        }

        /// <summary>
        /// Movement along z per second. SpawnManager counts any enemy below z -7.5 as having got
        /// through.
        /// </summary>
        public float dzPerSec = -5f;

        /// <summary>
        /// SpawnManager overwrites this with "arrow:colour", such as "2:0", and compares it with
        /// each cast spell.
        /// </summary>
        public string killedBy = "Pew pew!";

        private bool dying = false;

        private bool damaging = false;

        public float deathTime = 1f;

        public float damageTime = .75f;

        /// <summary>
        /// Countdown shared by both fade states; Die and Damage reset it, so this starting value is
        /// not read while the enemy walks.
        /// </summary>
        public float currentInterval = 1.5f;

        public AudioSource idleAudio;

        public AudioSource deathAudio;

        void Update() {
            // Dying is checked first, so if both flags were set, the plain alpha fade would win.
            if (dying) {
                currentInterval -= Time.deltaTime;
                // With deathTime 1 and 0.25 s left, alpha is 0.25. The clamp stops alpha going
                // negative on the last frame.
                var frac = Mathf.Max(currentInterval, 0f) / deathTime;
                GetComponent<SpriteRenderer>().material.color = new Color(1f, 1f, 1f, frac);
                if (currentInterval <= 0f) {
                    Destroy(gameObject);
                }
            } else if (damaging) {
                currentInterval -= Time.deltaTime;
                // Falls from 1 to 0 over damageTime while green, blue and alpha fall together and
                // the sprite tints red.
                var frac = Mathf.Max(currentInterval, 0f) / damageTime;
                GetComponent<SpriteRenderer>().material.color = new Color(1f, frac, frac, frac);
                if (currentInterval <= 0f) {
                    Destroy(gameObject);
                }
            } else {
                // Only this branch moves the enemy, so a fading enemy stops where it was hit.
                var dz = dzPerSec * Time.deltaTime;
                transform.position += new Vector3(0f, 0f, dz);
            }
        }

        public void Die(bool doSplat = true) {
            dying = true;
            idleAudio.Stop ();
            deathAudio.PlayOneShot (deathAudio.clip);
            // Removes the spell indicator at once, so the hint vanishes before the fade ends.
            for (var i = 0; i < transform.childCount; ++i) {
                Destroy(transform.GetChild(i).gameObject);
            }
            // A true value needs a SimpleAnim on the same object.
            if (doSplat) {
                GetComponent<SimpleAnim>().Die();
            }
            currentInterval = deathTime;
        }

        public void Damage(bool doSplat = false) {
            damaging = true;
            idleAudio.Stop();
            for (var i = 0; i < transform.childCount; ++i) {
                Destroy(transform.GetChild(i).gameObject);
            }
            if (doSplat) {
                GetComponent<SimpleAnim>().Die();
            }
            currentInterval = damageTime;
        }
    }
}

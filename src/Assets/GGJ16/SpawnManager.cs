/*
 * Runs a round of play. A jittered timer spawns a random template in a random lane, with a random
 * arrow and colour that kill it. Each frame, the spell from InputScript kills the nearest matching
 * enemy. Enemies that pass z -7.5 are removed and cost health, which is passed on to FireStarter.
 * At zero health, all enemies are damaged and play halts until Space restarts it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.GGJ16
{
    public class SpawnManager : MonoBehaviour
    {
        public GameObject[] spawnTemplates;

        public GameObject spellIndicator;

        public GameObject fireStarter;

        public float spawnDelay = 3f;

        public float xRange = 4f;

        public int lanes = 5;

        public int health = 100;

        private float currentInterval;
        /// <summary>
        /// Live enemies. Each one leaves this list before Die or Damage is called on it, so none is
        /// handled twice.
        /// </summary>
        private List<Enemy> enemies = new List<Enemy>();
        private InputScript input = new InputScript();

        private void Start()
        {
            currentInterval = spawnDelay;
        }

        private void Update()
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                Application.Quit();
            }

            // At zero or below, nothing spawns and no spells or cleanup run. Space resets health
            // to 100 and passes it on to FireStarter.
            if (health <= 0)
            {
                if (Input.GetKey(KeyCode.Space))
                {
                    health = 100;
                    fireStarter.GetComponent<FireStarter>().setFire(health);
                }
                return;
            }

            currentInterval -= Time.deltaTime;
            if (currentInterval < 0f)
            {
                // With spawnDelay 3, the next delay falls between 2.75 and 3.5 seconds.
                currentInterval = (spawnDelay + Random.Range(-.25f, .5f));
                spawnEnemy();
            }

            this.castSpell(input.generateSpell());

            cleanupEnemies();
        }

        void spawnEnemy()
        {
            var spawnIndex = Random.Range(0, spawnTemplates.Length);
            var spawnObject = spawnTemplates[spawnIndex];

            // The clone starts at the manager's position as its child.
            var clone = (GameObject)Instantiate(spawnObject);
            clone.transform.position = transform.position;
            clone.transform.parent = transform;

            // Both values run 0 to 3, giving killedBy such as "1:3", the same form generateSpell
            // returns.
            var arrowIndex = Random.Range(0, 4);
            var colourIndex = Random.Range(0, 4);
            var killedBy = "" + arrowIndex + ":" + colourIndex;

            var indicatorClone = (GameObject)Instantiate(spellIndicator);
            indicatorClone.transform.position = transform.position;
            // Raised 1 unit and nudged 0.2 toward lower z. Parenting makes it travel with the
            // enemy and lets Die or Damage destroy it.
            indicatorClone.transform.position += new Vector3(0, 1.0f, -.2f);
            indicatorClone.transform.parent = clone.transform;

            var indicator = indicatorClone.GetComponent<SpellIndicator>();
            indicator.arrow = arrowIndex;
            indicator.colour = colourIndex;

            var enemy = clone.GetComponent<Enemy>();
            enemy.killedBy = killedBy;
            enemies.Add(enemy);

            var lane = Random.Range(0, lanes);
            // Lanes are spaced evenly across xRange, centred on the spawner. With xRange 4 and 5
            // lanes the step is 1, so x is -2, -1, 0, 1 or 2. Lanes must be at least 2.
            var x = xRange / (lanes - 1) * lane - xRange/2;
            clone.transform.position += new Vector3(x, 0f);
        }

        void cleanupEnemies()
        {
            for (var i = 0; i < enemies.Count; ++i)
            {
                var enemy = enemies[i];
                // Passing -7.5 counts as getting through and costs health in removeEnemy.
                if (enemy.transform.position.z < -7.5)
                {
                    removeEnemy(i, true);
                }
            }
        }

        /// <summary>
        /// Shows the parsed spell, then kills the matching enemy with the lowest z, the one
        /// furthest along. On a tie, the earlier one in the list is kept. At most one enemy dies
        /// per call. Since Update calls this every frame, holding a spell kills one match per
        /// frame.
        /// </summary>
        public void castSpell(string spell)
        {
            showIndicator(spell);

            int closestEnemyIndex = -1;
            for (var i = 0; i < enemies.Count; ++i)
            {
                var enemy = enemies[i];
                // An empty input gives ":", which never equals a killedBy, since those always hold
                // two digits.
                if (spell == enemy.killedBy) 
                {
                    if(closestEnemyIndex >= 0)
                    {
                        var curEnemy = enemies[closestEnemyIndex];
                        if (curEnemy.transform.position.z > enemy.transform.position.z)
                        {
                            closestEnemyIndex = i;
                        }
                    }
                    else
                    {
                        closestEnemyIndex = i;
                    }
                }
            }

            if (closestEnemyIndex >= 0)
            {
                removeEnemy(closestEnemyIndex, false);
            }
        }

        /// <summary>
        /// Writes to the SpellIndicator on the spellIndicator object itself, not to any clone. An
        /// empty side of the spell stays -1, which SpellIndicator shows as no sprite.
        /// </summary>
        private void showIndicator(string spell)
        {
            int arrow = -1;
            int colour = -1;

            var spellIndicatorComponent = spellIndicator.GetComponent<SpellIndicator>();
            if (spell.IndexOf(':') > -1)
            {
                // A single colon always gives two parts: "2:" splits into "2" and "".
                string[] spellAttr = spell.Split(new char[] { ':' });
                if (spellAttr[0].Length > 0)
                {
                    int.TryParse(spellAttr[0].Substring(0, 1), out arrow);
                }
                if (spellAttr[1].Length > 0)
                {
                    int.TryParse(spellAttr[1].Substring(0, 1), out colour);
                }
            }

            spellIndicatorComponent.arrow = arrow;
            spellIndicatorComponent.colour = colour;
        }

        void removeEnemy(int enemyIndex, bool damage)
        {
            var enemy = enemies[enemyIndex];
            // Removed first, so the loop over the remaining enemies below never includes this one.
            enemies.RemoveAt(enemyIndex);
            if (damage)
            {
                // Each enemy that gets through costs 5, so twenty of them bring 100 down to 0.
                health -= 5;
                enemy.Damage(false);

                fireStarter.GetComponent<FireStarter>().setFire(health);

                // All remaining enemies fade red and the list is emptied before Update starts
                // returning early.
                if (health <= 0)
                {
                    foreach (var notDead in enemies)
                    {
                        notDead.Damage(false);
                    }
                    enemies.Clear();
                }
            }
            else
            {
                enemy.Die(true);
            }
        }
    }
}

using UnityEngine;

/**
 * This serves as a emitter controller for fires.
 */
public class FireStarter : MonoBehaviour
{
    /**
   * This prefab is the smoke emitter.
   */
    public GameObject Smoke;

    /**
    * This prefab that is the Big Fire
    */
    public GameObject BigFire;

    /**
    * This prefeb is the Big Fire with smoke, used for a lower intensity fire.
    */
    public GameObject BigFireWithSmoke;

    /**
    * This prefeb is what currently being generate
    */
    protected GameObject currentFire;
    private int currentPercent;

    /**
    * This is the type of fire that is being generated.
    * The type of fires a list of strings that has the following types:
    * 'bigFire', 'bigFireWithSmoke', 'smoke', and empty.
    * Empty refers to when no fire has been generated yet.
    */
    public string fireType;

    void Start()
    {
        init();
    }

    /**
     * This function is used to set the percentage of fire and render it.
     * A percentage of zero, or one outside 0-100, renders smoke.
     */
    public void setFire(int percent)
    {
        // The value is stored as given, without clamping, and is rendered at once.
        currentPercent = percent;
        renderFire();
    }

    /**
    * This function reduces the fire by the percent, never going below zero.
    * This then renders the new fire change and returns the remaining percentage.
    * NOTE: Percentages are always from 0-100
    */
    public int reduceFire(int percent)
    {
        // The result is clamped at zero, but it has no upper clamp. The amount is subtracted
        // directly.
        currentPercent -= percent;
        if (currentPercent < 0)
        {
            currentPercent = 0;
        }
        renderFire();
        return currentPercent;
    }

    /**
     * This function uses the current percentage of fire to decide what type of "aesthic" fire to handle.
     * The decision of the type of fire is based off a switch over the percentage range of 100-0.
     * In which each 10 means it uses a different aesthic version of the fire.
     * The fire aesthics all see if its a percentage it can use, and then destroys the current fire and then makes a new one.
     * The fire aesthics range is as followed:
     * 100-51: BIG FIRE
     * 50-1: BIG FIRE w/ SMOKE
     * 0: smoke
     */
    public void renderFire()
    {
        // Integer division maps the percentage to ten-point bands: 100-91 gives 0, 51 gives 49/10
        // = 4, 50 gives 5, 1 gives 99/10 = 9, and 0 gives 10, which falls to the default case.
        switch ((100 - currentPercent) / 10)
        {
            case 0:
                // The fire is only replaced when the type changes, so repeated calls within the
                // same band keep the existing instance and only rescale it.
                if (fireType != "bigFire")
                {
                    // Unity's Destroy accepts a null object, which covers the very first render,
                    // when no fire exists yet.
                    Destroy(currentFire);
                    fireType = "bigFire";
                    currentFire = (GameObject)Instantiate(BigFire);
                }
                break;
            case 1:
                if (fireType != "bigFire")
                {
                    Destroy(currentFire);
                    fireType = "bigFire";
                    currentFire = (GameObject)Instantiate(BigFire);
                }
                break;
            case 2:
                if (fireType != "bigFire")
                {
                    Destroy(currentFire);
                    fireType = "bigFire";
                    currentFire = (GameObject)Instantiate(BigFire);
                }
                break;
            case 3:
                if (fireType != "bigFire")
                {
                    Destroy(currentFire);
                    fireType = "bigFire";
                    currentFire = (GameObject)Instantiate(BigFire);
                }
                break;
            case 4:
                if (fireType != "bigFire")
                {
                    Destroy(currentFire);
                    fireType = "bigFire";
                    currentFire = (GameObject)Instantiate(BigFire);
                }
                break;
            // Bands 5 to 9 cover percentages 50 down to 1.
            case 5:
                if (fireType != "bigFireWithSmoke")
                {
                    Destroy(currentFire);
                    fireType = "bigFireWithSmoke";
                    currentFire = (GameObject)Instantiate(BigFireWithSmoke);
                }
                break;
            case 6:
                if (fireType != "bigFireWithSmoke")
                {
                    Destroy(currentFire);
                    fireType = "bigFireWithSmoke";
                    currentFire = (GameObject)Instantiate(BigFireWithSmoke);
                }
                break;
            case 7:
                if (fireType != "bigFireWithSmoke")
                {
                    Destroy(currentFire);
                    fireType = "bigFireWithSmoke";
                    currentFire = (GameObject)Instantiate(BigFireWithSmoke);
                }
                break;
            case 8:
                if (fireType != "bigFireWithSmoke")
                {
                    Destroy(currentFire);
                    fireType = "bigFireWithSmoke";
                    currentFire = (GameObject)Instantiate(BigFireWithSmoke);
                }
                break;
            case 9:
                if (fireType != "bigFireWithSmoke")
                {
                    Destroy(currentFire);
                    fireType = "bigFireWithSmoke";
                    currentFire = (GameObject)Instantiate(BigFireWithSmoke);
                }
                break;

            // Band 10 is reached only at a percentage of zero among values from 0 to 100.
            default:

                if (fireType != "smoke")
                {
                    Destroy(currentFire);
                    fireType = "smoke";
                    currentFire = (GameObject)Instantiate(Smoke);
                }
                break;
        }

        //sets the scale and position of the the fire
        float mult = 0.2f;
        // Scale grows linearly with the percentage, up to 0.2 at full strength. For example, 100
        // gives 0.01 * 100 * 0.2 = 0.2, 50 gives 0.1, and 0 gives 0.
        currentFire.transform.localScale = new Vector3(0.01f * currentPercent * mult, 0.01f * currentPercent * mult, 0.01f * currentPercent * mult);
        // The instance is created without a parent, so it is moved to this component's position on
        // every render.
        currentFire.transform.position = this.gameObject.transform.position;
    }

    /**
     * Initializes the variables required
     */
    void init()
    {
        // Clearing the type makes the first render always instantiate an effect, so currentFire is
        // set before its transform is used below.
        fireType = string.Empty;
        // The fire starts at full strength, so Start shows a big fire.
        currentPercent = 100;
        renderFire();
    }

    void Update()
    {
    }
}

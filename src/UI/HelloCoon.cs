using EvbeRo.State;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvbeRo.UI{

public class HelloCoon : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Animation>().Play();
    }

    //on animation end
    public void End(){
        SceneManager.LoadScene(ScenesController.MenuScene);
    }

    //on disable
    private void OnDisable(){
        // Runs when LoadScene unloads this scene, so ending the cutscene also marks it watched.
        StateController<FirstCutSceneController>.Instance.SetWatched();
    }
}
}

/*
 * Turns on the window controller's pause only when the shop is opened from a scene other than the
 * menu scene.
 */
using EvbeRo.Configs;
using EvbeRo.Events;
using EvbeRo.State;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EvbeRo.UI
{
    public class ShopWindow : MonoBehaviour 
    {
        private WindowController _controller;

        private void Start()
        {
            _controller = GetComponent<WindowController>();
            _controller.EnablePause(SceneManager.GetActiveScene().name != ScenesController.MenuScene);
        }
    }
}

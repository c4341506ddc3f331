/*
 * Provides a delete confirmation overlay that cross-fades with the main garage HUD: while it fades
 * in, the main HUD's CanvasGroup alpha drops by the same amount, and the reverse happens on hide.
 * Delete removes the specification at indexToRemove, makes nextShip the current ship, and later
 * reloads the garage ships and hides the overlay. Show and Hide only flip the direction; Update
 * runs the fade and deactivates the object once it is fully hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MyLego;
using MyLego.Model;
using UniRx;

public class GarageDeleteHUD : MonoBehaviour {
    private CanvasGroup _canvas;
    private bool _visible;
    public int indexToRemove;
    public GarageHUD main;
    private CanvasGroup _mainCanvas;

    /// <summary>
    /// Starting above 1 lets the first Show pass its guard; Update then clamps progress to the 0 to
    /// 1 range.
    /// </summary>
    private float _animationProgress = 99;

    void Start() {
        _mainCanvas = main.GetComponent<CanvasGroup>();
    }
    
    public void Show(){
        // A Show or Hide that arrives while a fade is still running is ignored.
        if(_animationProgress < 1) return;
        
        _visible = true;
        _canvas = gameObject.GetComponent<CanvasGroup>();
        _canvas.alpha = 0;
        _animationProgress = 0;
        gameObject.SetActive(true);
    }
    
    public void Hide(){
        if(_animationProgress < 1) return;
        
        _visible = false;
        _animationProgress = 0;
    }

    public void Delete(bool immediate = false, ModelSpecification nextShip = null)
    {
        GameStateManager.instance.specificationsManager.deleteUserModelSpecification(indexToRemove);
        GameStateManager.instance.specificationsManager.currentShip = nextShip;
        // Reloading waits 10 frames unless immediate is set, and AddTo ties the subscription to
        // this object's lifetime.
        LeakTrackingRx.Track(Observable.Return(true).DelayFrame(immediate ? 0 : 10, FrameCountType.EndOfFrame)).Subscribe(x =>
        {
            main.ReloadShips();
            Hide();
        }).AddTo(this);
    }
    
    private void Update() {
        if(gameObject.activeSelf){
            // Progress rises by 3 per second, so one fade takes about a third of a second.
            _animationProgress += Time.deltaTime * 3;
            _animationProgress = Mathf.Clamp01(_animationProgress);
            if(_visible){           
                // Ease-in curve: at progress 0.5 the overlay alpha is 0.25.
                var animProgress = _animationProgress * _animationProgress;
                _canvas.alpha = Mathf.Clamp01(animProgress);
                _mainCanvas.alpha = 1 - _canvas.alpha;
            }else{
                // Ease-out curve: at progress 0.5 the value is 0.75, giving an overlay alpha of
                // 0.25.
                var animProgress = _animationProgress * (2 - _animationProgress);
                _canvas.alpha = 1 - animProgress;
                _mainCanvas.alpha = 1 - _canvas.alpha;
                if(_canvas.alpha <= 0){
                    gameObject.SetActive(false);
                }
            }
        }
    }
}

/*
 * Announces a spawned transformation. It stores the vehicle model, fills the translated template
 * name and its sprite, fires the session's screen flash and shows the overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransformationOverlay : OverlayWidget
{
    public Text TransformationName;
    public Image TransformationImage;

    public VehicleModel TransformationModel { get; private set; }

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.OnTransformationSpawned.AddListener(OnTransformationSpawned);
    }

    protected void OnDestroy()
    {
        GameSession.OnTransformationSpawned.RemoveListener(OnTransformationSpawned);
    }

    private void OnTransformationSpawned(VehicleModel transformationModel)
    {
        TransformationModel = transformationModel;
        TransformationName.text = Lang.Tran(TransformationModel.Template.name);
        // The sprite path is built from the template id, e.g. id "tank" loads
        // "Transformations/tank".
        ResourceCache.LoadSpriteIntoImage("Transformations/" + TransformationModel.Template.id, TransformationImage);

        GameSession.OnScreenFlash.Fire();
        ShowOverlay();
    }

    public override void ShowOverlay()
    {
        base.ShowOverlay();
    }
}

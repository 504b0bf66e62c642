/*
 * Switches cameras by scene. Each switch records the active scene and swaps the rendering camera
 * when one is mapped. It also toggles the battle camera object and feeds a two-step Cinemachine
 * blend list, so the view blends from the previous virtual camera to the new one. Named handlers
 * route fixed scenes into the switch, and a map from mana to scene picks the scene for pet
 * selection.
 */
using System;

using Cinemachine;

using JetBrains.Annotations;

using Sirenix.Serialization;

using UnityEngine;

/// <summary>
/// Closed subclasses of the generic dictionary give each key and value pairing its own serializable
/// type for the fields below.
/// </summary>
[Serializable]
public class CameraDictionary : SerializableDictionary<GameStateManager.eScene, Camera> { }

[Serializable]
public class VirtualCameraDictionary : SerializableDictionary<GameStateManager.eScene, CinemachineVirtualCameraBase> { }

[Serializable]
public class ManaSceneDictionary : SerializableDictionary<ManaScriptableObject, GameStateManager.eScene> { }

public class CameraManager : Singleton<CameraManager>
{
    /// <summary>
    /// Starting as Undefined lets the first switch to any real scene get past the early return.
    /// </summary>
    private GameStateManager.eScene activeScene = GameStateManager.eScene.Undefined;

    [NotNull]
    [SerializeField]
    private CameraDictionary cameraDictionary = new CameraDictionary();

    [NotNull]
    [SerializeField]
    private VirtualCameraDictionary virtualCameraDictionary = new VirtualCameraDictionary();

    [NotNull]
    [SerializeField]
    private ManaSceneDictionary manaSceneDictionary = new ManaSceneDictionary();

    /// <summary>
    /// Main camera that renders everything in the world
    /// </summary>
    public Camera ActiveCamera { get; private set; }

    /// <summary>
    /// Camera that shows all the UI
    /// </summary>
    [NotNull]
    [SerializeField]
    private Camera uiCamera;

    public Camera UICamera => uiCamera;

    [NotNull]
    [SerializeField]
    private CinemachineBlendListCamera blendList;

    /// <summary>
    /// World input is allowed only while the World scene is active.
    /// </summary>
    public bool AllowWorldInput => activeScene == GameStateManager.eScene.World;

    public GameStateManager.eScene ActiveScene => activeScene;

    public void SetActiveCamera(GameStateManager.eScene scene)
    {
        // Selecting the current scene again leaves the cameras and the blend list untouched.
        if (activeScene == scene)
        {
            return;
        }

        activeScene = scene;

        // For a scene with no mapped camera, ActiveCamera keeps its previous value.
        if (cameraDictionary.ContainsKey(scene))
        {
            ActiveCamera = cameraDictionary[scene];
        }

        // The battle camera object is enabled only for the Battle scene and disabled for every
        // other scene.
        cameraDictionary[GameStateManager.eScene.Battle].gameObject.SetActive(scene == GameStateManager.eScene.Battle);

        // This will trigger blend, back to default and new camera live
        blendList.m_Instructions[0].m_VirtualCamera = blendList.m_Instructions[1].m_VirtualCamera;
        // A pet capture battle uses the Pet_Battle virtual camera instead of the Battle one, and
        // returns before the general assignment.
        if (scene == GameStateManager.eScene.Battle && GameStateManager.Instance.Battle == BattleType.PetCapture)
        {
            blendList.m_Instructions[1].m_VirtualCamera = virtualCameraDictionary[GameStateManager.eScene.Pet_Battle];
            return;
        }

        // Slot 1 receives the new scene's virtual camera, while slot 0 now holds the one that was
        // live before.
        blendList.m_Instructions[1].m_VirtualCamera = virtualCameraDictionary[scene];
    }

    /// <summary>
    /// Get the corresponding camera from the current scene. This is typically used for rendering something on the world
    /// Canvas.
    /// </summary>
    /// <param name="scene"> The desired scene to get camera for </param>
    /// <returns> Null if none </returns>
    public Camera GetCamera(GameStateManager.eScene scene)
    {
        cameraDictionary.TryGetValue(scene, out Camera newCam);
        return newCam;
    }

    public void OnCharacterCamera()
    {
        SetActiveCamera(GameStateManager.eScene.Character);
    }

    public void OnPostBattleCharacterCamera()
    {
        SetActiveCamera(GameStateManager.eScene.UI);
    }

    public void OnPetBattleCamera()
    {
        SetActiveCamera(GameStateManager.eScene.Pet_Battle);
    }

    public void OnPetCaptureCamera()
    {
        SetActiveCamera(GameStateManager.eScene.Pet_Capture);
    }

    public void OnPetManagementCamera()
    {
        SetActiveCamera(GameStateManager.eScene.Pet_Management);
    }

    public void OnWorldCamera()
    {
        SetActiveCamera(GameStateManager.eScene.World);
    }

    public void OnBattleCamera()
    {
        SetActiveCamera(GameStateManager.eScene.Battle);
    }

    public void OnPetSelectionManagement(ManaScriptableObject mana)
    {
        // The pet selection scene depends on the mana asset and is looked up in the map from mana
        // to scene, then goes through the usual switch.
        SetActiveCamera(manaSceneDictionary[mana]);
    }
}

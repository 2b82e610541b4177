/*
 * Fills a debug menu buffer with test controls: a world canvas toggle that starts from
 * canvasEnabled, complete and collect buttons for the Maui, Kakamora and OceanFest challenges,
 * discount buttons and camera toggles. Each control only captures a closure, so game state is read
 * when the control is clicked, not when it is built.
 */
using Brineria.Game;
using Brineria.Game.Controllers;
using Brineria.Game.Trades;
using Brineria.Game.UI.Windows;
using BRARIMEX.Collections;
using UnityEngine;
using Button = Brineria.Game.UI.Windows.DebugWindow.Button;
using Toggle = Brineria.Game.UI.Windows.DebugWindow.Toggle;

public partial class DebugWindowContent : MonoBehaviour
{
    protected static void CreateUIButtons(DynamicArray<Button> buffer)
    {
        buffer.Add(new Toggle
        {
            Name = "World canvases",
            Active = canvasEnabled,
        }.SetOnClick(x => SetCanvasesEnable(x.Active)));
    }

    protected static void CreateChallengeButtons(DynamicArray<Button> buffer)
    {
        var types = new[] { ChallengeType.Maui, ChallengeType.Kakamora, ChallengeType.OceanFest };
        // Each type adds two buttons; foreach gives every iteration its own type variable, so each
        // closure targets its own challenge.
        foreach (var type in types)
        {
            buffer.Add(new Button
            {
                Name = "Complete " + type,
                onClick = x => ChallengeManager.Mono.ForceCompleteChallenge(Player.Challenges.GetChallenge(type)),
            });
            buffer.Add(new Button
            {
                Name = "Collect " + type,
                onClick = x =>
                {
                    var challenge = Player.Challenges.GetChallenge(type);
                    // Collect does nothing when the player has no challenge of this type.
                    if (challenge != null)
                        ChallengeManager.Mono.CollectChallengeReward(challenge);
                },
            });
        }
    }

    protected static void CreateDiscountButtons(DynamicArray<Button> buffer)
    {
        buffer.Add(new Button
        {
            Name = "Mock discounts",
            onClick = x => GameData.MockDiscounts(),
        });
        buffer.Add(new Button
        {
            Name = "Apply all discounts",
            onClick = x => ForceAllDiscounts(DiscountAction.DiscountActionType.Apply),
        });
        buffer.Add(new Button
        {
            Name = "Unapply all discounts",
            onClick = x => ForceAllDiscounts(DiscountAction.DiscountActionType.Unapply),
        });
    }

    /// <summary>
    /// Builds one action listing the ID of every discount in GameData.Discounts and hands it to
    /// DiscountsManager; apply and unapply differ only in actionType.
    /// </summary>
    private static void ForceAllDiscounts(DiscountAction.DiscountActionType actionType)
    {
        var action = new DiscountAction { actionType = actionType, values = new DynamicArray<int>() };
        foreach (var discount in GameData.Discounts)
            action.values.Add(discount.ID);
        DiscountsManager.Mono.ForceDiscount(action);
    }

    protected static void CreateCameraButtons(DynamicArray<Button> buffer)
    {
        buffer.Add(new Toggle
        {
            Name = "Unbound camera",
        }.SetOnClick(x =>
        {
            // Each camera toggle does nothing while no CameraControl instance exists, and
            // otherwise writes its Active state straight into the camera's settings.
            if (CameraControl.Mono != null)
                CameraControl.Mono.Settings.unboundCamera.active = x.Active;
        }));
        buffer.Add(new Toggle
        {
            Name = "Rotation range",
        }.SetOnClick(x =>
        {
            if (CameraControl.Mono != null)
                CameraControl.Mono.rotationSettings.enableRange = x.Active;
        }));
        buffer.Add(new Toggle
        {
            Name = "Crosshair",
        }.SetOnClick(x =>
        {
            if (CameraControl.Mono != null)
                CameraControl.Mono.Config.displayCrosshair = x.Active;
        }));
    }
}

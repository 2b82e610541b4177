using UnityEngine;
using Brineria.Game;
using Brineria.Game.Data;
using Brineria.Game.UI;
using Brineria.Game.UI.Windows;
using Brineria.UI;
using Brineria.Game.Automation;

#if ombre_main
using iSandbox = Moana.Server.Simzu.MtoSandbox;
#endif
using BRARIMEX.Collections;
using BRARIMEX.Serialization;
using Debug = UnityEngine.Debug;

public partial class DebugWindowContent : MonoBehaviour
{
    protected Brineria.Game.UI.Windows.DebugWindow window;
        
    public static Brineria.Game.Player Player {
        get {
            return Brineria.GameService.ActivePlayer;
        }
    }

    public void Awake()
    {
        if (DebugWindow.EnableCheats)
        {
            if (DebugWindow.Window == null)
                window = DebugWindow.Window = new DebugWindow();
            else
                window = DebugWindow.Window;

            var buttons = new DynamicArray<DebugWindow.Button>();
            CreateButtons(buttons);
            for (int i = 0; i < buttons.size; i++)
                DebugWindow.AddButton(buttons.array[i]);

            var windows = new DynamicArray<IUIWindow>();
            CreateWindows(windows);

            for (int i = 0; i < windows.size; i++)
                DebugWindow.AddWindow(windows.array[i]);
        }
    }
        
    protected void CreateButtons(DynamicArray<DebugWindow.Button> buffer)
    {
        var count = buffer.size;
            
        buffer.Add(new DebugWindow.Button()
        {
            Name = "EVENT SPAWN DA?",
            onClick = x => FlowManager.Mono.StartFlow(FlowEvent.Debug_ShowTutorialsSalih)
        });
        buffer.Add(new DebugWindow.Button()
        {
            Name = "EVENT UBRAT OK?",
            onClick = x => FlowManager.Mono.StartFlow(FlowEvent.Debug_HideTutorials1)
        });
        buffer.Add(new DebugWindow.Button()
        {
            Name = "OK? - OK",
            onClick = x => FlowManager.Mono.StartFlow(FlowEvent.Debug_TestSaveNew)
        });
        
        CreateSaveTestStuff(buffer);
        while (count < buffer.size) buffer[count++].Category = "Save cheats";

        CreateAutomationButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Automation";

        CreateBehaveAutomation(buffer);
        while (count < buffer.size) buffer[count++].Category = "Behave Automation";

        CreatePetPreview(buffer);
        while (count < buffer.size) buffer[count++].Category = "PetPreview";
            
        CreateTimeButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Time";
            
        CreatePlayerButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Player";

        CreateCityButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "City";

        CreateStoreButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Store";

        CreateSavesButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Saves";

        CreateUIButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "UI";

        CreateChallengeButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Challenge";

        CreateDiscountButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Discounts";

        CreateCameraButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Camera";

        CreateTestButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Artist Test";

        CreateGameButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Game";

        CreateConfigButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Configs";

        CreateOtherButtons(buffer);
        while (count < buffer.size) buffer[count++].Category = "Other";

        CreateTestDialog(buffer);
        while (count < buffer.size) buffer[count++].Category = "test dialogs";
    }
        
    protected static void CreateWindows(DynamicArray<IUIWindow> buffer)
    {
        buffer.Add(new ProfLevelupWindow());
        buffer.Add(new LanguageControlWindow());
        buffer.Add(new GameFileServerWindow());
        buffer.Add(new CameraSettingsWindow());
        buffer.Add(new ScreenWindow());
        buffer.Add(new SystemInfoWindow());
        buffer.Add(new EventSystemWindow());
        buffer.Add(new GesturesWindow());
        buffer.Add(new GameQueueDataWindow());
        buffer.Add(new CityDataWindow());
        buffer.Add(new DlcWindow());
        buffer.Add(new AwsWindow());
    }

    //Automation
    protected static void CreateAutomationButtons(DynamicArray<DebugWindow.Button> buffer)
    {
        buffer.Add(new DebugWindow.Toggle()
        {
            Name = "Simulate",
            onClick = x => PlayerAutomation.MainAutomationSetActive(!PlayerAutomation.MainAutomationIsActive()),
            HotKey = KeyCode.F11
        });
        buffer.Add(new DebugWindow.Button()
        {
            Name = "START 2x",
            onClick = x => SwitchAutomation(true, 2)
        });
        buffer.Add(new DebugWindow.Button()
        {
            Name = "START 4x",
            onClick = x => SwitchAutomation(true, 4)
        });
        buffer.Add(new DebugWindow.Button()
        {
            Name = "START 8x",
            onClick = x => SwitchAutomation(true, 8)
        });
        buffer.Add(new DebugWindow.Button()
        {
            Name = "STOP",
            onClick = x => SwitchAutomation(false, 1)
        });
    }

    protected static void CreateTestDialog(DynamicArray<DebugWindow.Button> buffer)
    {
        buffer.Add(new DebugWindow.Button()
        {
            Name = "test dialogs",
            onClick = OnDialogClick
        });
    }

    private static readonly int[] DetailResolutions = new[] {8, 16, 32, 64, 128};

    public static int dialogDebugNumber = 0;
    private static bool canvasEnabled = true;
}

// Registers every scene and prefab layout with the engine.
public static class Layouts
{
    public static void RegisterAll()
    {
        PageLayouts.Register();
        PopupLayouts.Register();
        Level1Layout.Register();
        Level2Layout.Register();
        Level3Layout.Register();
        Level4Layout.Register();
        Level5Layout.Register();
    }
}

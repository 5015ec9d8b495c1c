// Scene Level3 and its prefabs.
static class Level3Layout
{
    public static void Register() { }
}

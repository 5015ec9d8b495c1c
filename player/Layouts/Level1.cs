// Scene Level1 and its prefabs.
static class Level1Layout
{
    public static void Register() { }
}

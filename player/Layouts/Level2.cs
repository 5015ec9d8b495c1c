// Scene Level2 and its prefabs.
static class Level2Layout
{
    public static void Register() { }
}

// Scene Level5 and its prefabs.
static class Level5Layout
{
    public static void Register() { }
}

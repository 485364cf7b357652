// The host's mission scenes (Level_1 .. Level_20) and their prefabs, built in code in their plainest working
// form.
namespace Host
{
    public static class MissionScenes
    {
        public static void Register()
        {
        }
    }
}

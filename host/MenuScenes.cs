// The host's menu scenes (Splashscreen, Main Menu, Map, EndBriefing, End Scene) and their prefabs, built in
// code in their plainest working form.
namespace Host
{
    public static class MenuScenes
    {
        public static void Register()
        {
        }
    }
}

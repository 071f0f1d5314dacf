// Stand-in for the engine's assertions (UnityEngine.Assertions): the scripts import the namespace
// and call nothing in it.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}

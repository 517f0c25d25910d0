/*
 * Four level kinds: gray, plus one each for red, green and blue.
 */
namespace Hub.UI.Testpattern
{
    public enum LevelType {
        Gray, Red, Green, Blue
    };
}

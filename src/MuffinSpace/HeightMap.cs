/*
 * A width by height grid of floats, indexed values[x, y] with x below width.
 */
namespace MuffinSpace
{
    public class HeightMap
    {
        public int width;
        public int height;
        public float[,] values;

        public HeightMap(int mapWidth, int mapHeight)
        {
            width = mapWidth;
            height = mapHeight;
            values = new float[mapWidth, mapHeight];
        }
    }
}

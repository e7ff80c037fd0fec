namespace LanlaZa.Mobile.DataStructures.Algebra
{
    /// <summary>
    /// Texture coordinate; a class, so a facet without texture holds null.
    /// </summary>
    public class Vector2f
    {
        public float X { get; set; }
        public float Y { get; set; }

        public Vector2f()
        {
        }

        public Vector2f(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}

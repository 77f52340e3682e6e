/// <summary>
/// Holds static track data: Model lists 24 signed integers and Delay lists 24 falling float values,
/// and Total gives that count.
/// </summary>
public class Tracks
{
    //Footprint of array
    public static int Total = 24;
    public static int[] Model = new int[] 
    { 
        //Track 1
        1, 2, 3, 4, 5, 6,   //1
      -2,-3,-5, -6,-1,-4,   //0
        5,-3, 6, -4, 1, -2, //1
       -1, 2,-5, 3, -6, 4   //0
    };
    public static float[] Delay = new float[] { 2f, 1.5f, 1.3f, 1f, 0.8f, 0.6f, 0.5f, 0.4f, 0.4f, 0.35f, 0.33f, 0.31f,
        0.3f, 0.3f, 0.28f, 0.27f, 0.25f, 0.23f, 0.22f, 0.2f, 0.15f, 0.15f, 0.1f, 0.1f};
}

// Stand-in for the .NET Micro Framework's colour type, the type of Glide's colours.
namespace Microsoft.SPOT.Presentation.Media
{
    public enum Color : uint
    {
    }
}

// Stand-in for the Facebook SDK's result of a Graph API call, which may hold a picture.
using UnityEngine;

namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }
}

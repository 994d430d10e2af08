/// <summary>
/// Contract for types that expose a parameterless Render call with no result.
/// </summary>
public interface IDrawable
{    
    void Render();
}

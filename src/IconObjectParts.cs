/// <summary>
/// Three selectable values, ARROW, CONTENTICON and EVERYTHING, numbered zero to two.
/// </summary>
public enum IconObjectParts    
{
    ARROW,      
    CONTENTICON,
    EVERYTHING
}

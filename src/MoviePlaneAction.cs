/**
 * This is for the classes that has a movie plane, with this will indicate the action that this MoviePlane will do
 * */
public enum MoviePlaneAction
{
    PLAY,
    STOP,
    PAUSE
}

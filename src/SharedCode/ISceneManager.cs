/// <summary>
/// Contract for switching scenes by a string key or returning to a default scene.
/// </summary>
public interface ISceneManager {	
	void GoToScene(string index);	
	void GoToDefaultScene();
}

/// <summary>
/// Serializable record that holds one photo's file name.
/// </summary>
[System.Serializable]
public class UserPhoto
{
    public string filename;
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Function signature of a buffer encryption method.
    /// </summary>
    public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}

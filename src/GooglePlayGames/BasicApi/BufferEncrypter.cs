using System;

namespace GooglePlayGames.BasicApi{
    /// <summary>
    /// Delegate for supplying alternate encyrption to obfuscate data contained in cloud save.
    /// </summary>
    public delegate byte[] BufferEncrypter (bool encrypt, byte[] data);
}

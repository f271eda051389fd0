namespace ca.talvetec.utility
{
    /**
     * @brief Gives the one shared instance of T, made on first use.
     */
    public class Singleton<T> where T : new()
    {
        private static T mInstance;
        private static readonly object mLock = new object();

        public static T Instance
        {
            get
            {
                lock (mLock)
                {
                    if (mInstance == null)
                    {
                        mInstance = new T();
                    }
                    return mInstance;
                }
            }
        }
    }
}

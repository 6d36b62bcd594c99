namespace Common.Services {

    /// <summary>
    /// A service that ServiceLocator creates once, through its non-public parameterless constructor.
    /// </summary>
    public interface IService {

        void Destruct();

    }

}

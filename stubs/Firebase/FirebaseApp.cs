// Stand-in for Firebase's app (Firebase): the dependency check answers at once that Firebase is available.
using System.Threading.Tasks;

namespace Firebase
{
    public class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }

    public enum DependencyStatus { Available }
}

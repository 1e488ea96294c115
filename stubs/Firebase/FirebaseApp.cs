// Stand-in for Firebase's app core (Firebase): the dependency check, which answers that Google Play services are available.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            Host.Print("[firebase] check dependencies: available");
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

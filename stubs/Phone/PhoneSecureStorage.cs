// Stand-in for the phone's secure storage (MAUI Essentials' SecureStorage): keeps the values for the run.
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace Phone
{
    public class PhoneSecureStorage : ISecureStorage
    {
        private readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

        public Task<string> GetAsync(string key) => Task.FromResult(_values.TryGetValue(key, out var value) ? value : null);

        public Task SetAsync(string key, string value)
        {
            _values[key] = value;
            return Task.CompletedTask;
        }

        public bool Remove(string key) => _values.TryRemove(key, out _);

        public void RemoveAll() => _values.Clear();
    }
}

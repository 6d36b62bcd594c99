// Stand-in for the maker's usage-log server, which can't be had: nothing is logged and no network
// address is contacted. Init() ignores its arguments.
using Common.Services;

namespace Common.Web {

    public class WebLogService : IService {

        private WebLogService() {
        }

        public void Init(string url, string version, string application) {
        }

        public void Destruct() {
        }

    }

}

/*
 * Settings for the React client generator, built on AngularOptions. The constructor replaces
 * inherited defaults: the return type wrapper becomes Promise, EmitDocComments is switched on,
 * ClientSuffix is cleared and the default service name becomes "api". It adds an environment
 * variable name, REACT_APP_API_BASE_URL unless set, and an Enabled flag that starts false.
 */
using App.Bootstrap;

namespace App.Codegen
{
    class ApiSettings : AngularOptions
    {
        private bool _enabled;

        private string _environmentVariableName = "REACT_APP_API_BASE_URL";

        public ApiSettings()
        {
            ReturnTypeWrapper = "Promise";
            EmitDocComments(true);
            ClientSuffix = null;
            DefaultServiceName("api");
        }

        public string EnvironmentVariableName
        {
            get
            {
                return _environmentVariableName;
            }
            set
            {
                _environmentVariableName = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }
    }
}

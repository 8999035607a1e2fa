// Stand-in for the sign-in's external login command (Common.Web.Commands.HttpLoginCommand): the
// account web site that sends a signed-in user's token is not to be had here. The command hands a
// token it is given to the login handler.
using System;

namespace Common.Web.Commands
{
    public class HttpLoginCommand
    {
        private readonly Func<string, bool, bool> _login;

        public HttpLoginCommand(Func<string, bool, bool> login)
        {
            _login = login;
        }

        public bool Execute(string token, bool showLicenses) => _login(token, showLicenses);
    }
}

/*
 * Offers a Subscribe call and an Exited event that handlers attach to.
 */
using System;

namespace App.Extensions
{
    internal interface IProcessExitNotifier
    {
        void Subscribe();

        event EventHandler Exited;
    }
}

/*
 * Asks how many invitations a user has left by sending the user id; the reply holds the count as a
 * 32-bit integer.
 */
using System;

namespace EvveLio.Request.RequestObjects
{
    public class InvitesRemainingRequest : RequestParams<InvitesRemainingResponse>
    {
        internal override string endPoint { get { return "user/invitationsleft"; } }

        public long user_id { get; set; }

        public InvitesRemainingRequest(long userId)
        {
            this.user_id = userId;
        }
    }

    public class InvitesRemainingResponse
    {
        public Int32 invites_left { get; set; }
    }
}

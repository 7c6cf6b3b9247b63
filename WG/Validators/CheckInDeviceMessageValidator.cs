/*
 * FluentValidation rules for check-in messages; only the message type is checked, and it must
 * equal CheckIn.
 */
using Minotor.Boundary.WG.Messages;
using FluentValidation;

namespace Minotor.Boundary.WG.Validators
{
    public class CheckInDeviceMessageValidator : AbstractValidator<CheckInDeviceMessage>
    {
        public CheckInDeviceMessageValidator()
        {
            RuleFor(x => x.Type).Equal(MessageType.CheckIn);
        }
    }
}

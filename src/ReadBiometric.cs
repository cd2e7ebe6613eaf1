/*
 * Two enums that code biometric data as bit values: one for the kind of biometric, one for side
 * and finger.
 */
namespace SeldeLor
{
    /// <summary>
    /// Sides use the two low bits and fingers step by 4 above them, so RIGHT | THUMB is 0x05.
    /// Finger values are not single bits: 0x0C equals THUMB | POINTER_FINGER.
    /// </summary>
    public enum BiometricSubtypes
    {
        NO_INFO = 0x00,
        RIGHT = 0x01,
        LEFT = 0x02,
        THUMB = 0x04,
        POINTER_FINGER = 0x08,
        MIDDLE_FINGER = 0x0C,
        RING_FINGER = 0x10,
        LITTLE_FINGER = 0x14,
    }

    /// <summary>
    /// Apart from NO_INFO, each member is a distinct single bit, so several can be ORed into one
    /// value.
    /// </summary>
    public enum BiometricTypes
    {
        NO_INFO = 0x00,
        MULTIPLE_BIOMETRICS_USED = 0x01,
        FACIAL_FEATURES = 0x02,
        VOICE = 0x04,
        FINGERPRINT = 0x08,
        IRIS = 0x10,
        RETINA = 0x20,
        HAND_GEOMETRY = 0x40,
        SIGNATURE_DYNAMICS = 0x80,
        KEYSTROKE_DYNAMICS = 0x100,
        LIP_MOVEMENT = 0x200,
        THERMAL_FACE_IMAGE = 0x400,
        THERMAL_HAND_IMAGE = 0x800,
        GAIT = 0x1000,
        BODY_ODOR = 0x2000,
        DNA = 0x4000,
        EAR_SHAPE = 0x8000,
        FINGER_GEOMETRY = 0x10000,
        PALM_PRINT = 0x20000,
        VEIN_PATTERN = 0x40000,
        FOOT_PRINT = 0x80000
    }


}

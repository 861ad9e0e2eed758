// Stand-in for the anti-cheat toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): the
// conversions the game uses and nothing more. The values are held plainly: nothing is obscured.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        readonly int value;

        ObscuredInt(int value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.value;
        }
    }

    public struct ObscuredFloat
    {
        readonly float value;

        ObscuredFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.value;
        }
    }
}

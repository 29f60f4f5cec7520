/*
 * Converts between short environment codes and Enviroment values. The string overload parses text;
 * the enum overload produces the code used in installer names.
 */
namespace MeldeRen.Utility
{
    public static class EnviromentUtil
    {
        public static Enviroment GetEnviroment(string env)
        {
            Enviroment enviroment = Enviroment.Production;

            // Lower-cases first, so "UAT" matches. An unknown code keeps the Production default,
            // and a null env throws.
            switch (env.ToLower())
            {
                case "prod":
                    enviroment = Enviroment.Production;
                    break;
                case "uat":
                    enviroment = Enviroment.UAT;
                    break;
                case "stg":
                    enviroment = Enviroment.Staging;
                    break;
                case "dev":
                    enviroment = Enviroment.Dev;
                    break;

            }
            return enviroment;
        }
        public static string GetEnviroment(Enviroment env)
        {
            switch (env)
            {
                case Enviroment.Production:
                    // Production yields "prd", which the parser does not list, so parsing "prd"
                    // still ends at Production only through the default.
                    return "prd";
                case Enviroment.UAT:
                    return "uat";
                case Enviroment.Staging:
                    return "stg";
                case Enviroment.Dev:
                    return "dev";
                default:
                    return "prd";
            }
        }
    }
}

/*
 * Holds one multi-objective result: the parameter values, their objective values, a Pareto rank
 * and a hypervolume value, all set by the constructor.
 */
namespace Opossum2_0_Proto_A
{
    public class MOOresult
    {
        public decimal[] Parameters;
        public double[] Objectives;
        public int ParetoRank;
        public double Hypervolume;

        public MOOresult(decimal[] parameters, double[] objectives, int rank, double volume)
        {
            this.Parameters = parameters;
            this.Objectives = objectives;
            this.ParetoRank = rank; 
            this.Hypervolume = volume; 
        }



    }
}

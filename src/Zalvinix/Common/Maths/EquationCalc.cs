/*
 * Solves a system of linear equations passed as one flattened augmented matrix, where each row
 * holds its coefficients followed by its constant term. CalcRoots works in three passes. It
 * eliminates unknowns from the last column backwards until the matrix is lower triangular, then
 * scales each row so its diagonal entry is 1, then substitutes forward to read off each unknown in
 * order. The input array is overwritten as it goes, and null comes back for a malformed length or
 * a zero diagonal.
 */
using System;
using UnityEngine;

namespace Zalvinix.Common.Maths
{
    public static class EquationCalc
    {
        public static double[] CalcRoots(params double[] coefficient)
        {
            if ((null == coefficient) || coefficient.Length < 2)
            {
                return null;
            }

            // The row count is recovered from the length: 6 values give floor(sqrt 6) = 2 rows of
            // 3, and 12 give 3 rows of 4, while 8 gives 2 rows but 2*3 is not 8, so the check
            // below rejects it.
            int ysize = (int)Math.Sqrt(coefficient.Length);
            if (coefficient.Length != ysize * (ysize + 1))
            {
                return null;
            }

            int n = ysize - 1;
            int k = 0;

            // 对系数矩阵进行行变换求解 
            while (n > 0)
            {
                int rn = k * (ysize + 1);
                double b = coefficient[rn + n];
                // 若该行未知数的最高次项的系数为0则继续对其他的行继续行变换 
                // 可能有多个解 
                if (0 != b)
                {
                    // 调换位置 
                    bool findnew = false;
                    for (int i = k + 1; i <= n; ++i)
                    {
                        int newrn = i * (ysize + 1);
                        double temp = coefficient[newrn + n];
                        if (0 != temp)
                        {
                            for (int j = 0; j <= ysize; ++j)
                            {
                                // Cross-multiplying zeroes column n of row k without any division;
                                // for x+y=3, x-y=1 passed as [1,1,3,1,-1,1], row 0 becomes
                                // [1,1,3]*(-1) - [1,-1,1]*1 = [-2,0,-4].
                                coefficient[rn + j] = (coefficient[rn + j] * temp - coefficient[newrn + j] * b);
                            }
                            findnew = true;
                            break;
                        }
                    }
                    if (!findnew)
                    {
                        // No later row has a nonzero entry in column n, and row n was among those
                        // checked, so swapping row k with row n leaves a zero in row k's column n.
                        for (int i = 0; i <= ysize; ++i)
                        {
                            int newrn = n * (ysize + 1);
                            double d = coefficient[newrn + i];
                            coefficient[newrn + i] = coefficient[rn + i];
                            coefficient[rn + i] = d;
                        }
                    }
                }
                k++;
                // After rows 0..n-1 are cleared in column n, the pass moves one column left and
                // restarts at row 0; it stops at column 0, leaving every entry right of the
                // diagonal zero.
                if (k >= n)
                {
                    n--;
                    k = 0;
                }
            }
            // 主对角线上的系数矩阵化为1 
            n = 0;
            k = 0;
            while (n < ysize)
            {
                int rn = k * (ysize + 1);
                double a = coefficient[rn + n];
                // A zero diagonal after elimination means there is no unique solution.
                if (a == 0) return null;

                a = 1.0f / a;
                // 归一化 
                for (int i = 0; i <= ysize; i++)
                {
                    coefficient[rn + i] *= a;
                }
                n++;
                k++;
            }
            double[] results = new double[ysize];
            // 对结果矩阵进现G约化 
            for (n = 0; n < ysize; ++n)
            {
                double a = coefficient[n * (ysize + 1) + ysize];
                results[n] = a;
                // Row n now reads 1 times unknown n plus already-zeroed columns, so its constant
                // is the answer, which is then subtracted out of every later row; in the example
                // row 1 [-1,1,-1] becomes [0,1,1], giving x=2, y=1.
                for (var i = n + 1; i < ysize; i++)
                {
                    int rn = i * (ysize + 1);
                    coefficient[rn + ysize] -= (coefficient[rn + n] * a);
                    coefficient[rn + n] = 0;
                }
            }
            return results;
        }
    }
}

/* Stand-in for the native core solver Mordred_Dll, not its code: it reads no input file. The power
   over the 55 x 55 x 100 mesh (cell z*3025 + y*55 + x) is a fixed smooth shape, highest at the centre
   and zero at no cell, times an amplitude. Each step multiplies the amplitude by a factor that grows
   with the rod's distance above its initial position, so a rod held where it started keeps the flux
   flat, a raised rod makes it rise and a lowered rod makes it fall. The flux holds the fast group,
   then the thermal group, each in proportion to the power. */
#include <math.h>
#include <stdlib.h>

#define NX 55
#define NY 55
#define NZ 100
#define CELLS (NX * NY * NZ)
#define PI 3.14159265358979323846

typedef struct
{
    double initpos;
    double amplitude;
    double power[CELLS];
    double flux[2 * CELLS];
} Solver;

static void update(Solver *solver)
{
    for (int i = 0; i < CELLS; i++)
    {
        int x = i % NX, y = i / NX % NY, z = i / (NX * NY);
        double power = solver->amplitude * sin(PI * (x + 0.5) / NX) * sin(PI * (y + 0.5) / NY) * sin(PI * (z + 0.5) / NZ);
        solver->power[i] = power;
        solver->flux[i] = 2.0 * power;
        solver->flux[CELLS + i] = power;
    }
}

static void step(Solver *solver, double pos)
{
    solver->amplitude *= exp(0.01 * (pos - solver->initpos));
    update(solver);
}

void *CreateExport(const char *filename)
{
    return calloc(1, sizeof(Solver));
}

void Setup(Solver *solver, double initpos)
{
    solver->initpos = initpos;
    solver->amplitude = 1.0;
    update(solver);
}

double RunOneStepTotalPower(Solver *solver, double pos)
{
    double total = 0.0;
    step(solver, pos);
    for (int i = 0; i < CELLS; i++)
    {
        total += solver->power[i];
    }
    return total;
}

double *RunOneStepPowerDist(Solver *solver, double pos)
{
    step(solver, pos);
    return solver->power;
}

double *GetReconstructFlux(Solver *solver)
{
    return solver->flux;
}

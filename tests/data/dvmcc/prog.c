/* dvmcc example: the constructs the pre-compiler takes */
#include "defs.h"
#define SCALE 3
#define MUL(a, b) ((a) * (b))
#define NAME(n) cnt_ ## n
#ifdef FAST
#define STEP 2
#else
#define STEP 1
#endif
#if defined(SCALE) && SCALE > 2
#define LEVEL 4
#endif
#ifdef EXTRA
#include "extra.h"
#endif

typedef unsigned char byte;
enum State { IDLE, RUN = 5, STOP };
struct Pair { int a; int b; int Sum() { return a + b; } };

byte NAME(main) = 0;
persistent long total;
int buf[LEVEL];
struct Pair pr;

int Twice(int v) { return MUL(v, 2); }
int First(struct Pair *p) { return p->a; }

void main()
{
    int i;
    int s = STOP;
    for (i = 0; i < LEVEL; i += STEP) { buf[i] = Twice(i) + SCALE * 2 - 1; }
    if (total > LIMIT) total = 0; else total += pr.Sum();
    while (cnt_main < 3) cnt_main++;
    do { cnt_main--; } while (cnt_main > 0);
    switch (s) { case IDLE: pr.a = 1; break; case STOP: pr.b = s|2; break; default: break; }
}

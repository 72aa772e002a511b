/* Std.c: written by MCXDesign from Std.mcxlib at each save; changes here are lost. */

#ifndef LIB_Std
#define LIB_Std

struct AND
{
    bool IN1;
    bool IN2;
    bool OUT;
};

struct NOT
{
    bool IN;
    bool OUT;
};

#include "Std_Brick.c"

#endif

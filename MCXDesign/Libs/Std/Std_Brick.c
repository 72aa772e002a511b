/* Std_Brick.c: the code of the bricks of library Std, included by Std.c.
   The comment before a brick is its help page in Help.html. @{ */

/**
<h2>AND</h2>
<p>OUT is true when both inputs are.</p>
<ul>
<li>input IN1 (BOOL)</li>
<li>input IN2 (BOOL)</li>
<li>output OUT (BOOL)</li>
</ul>
*/
void AND_Execute(struct AND *me)
{
    me->OUT = me->IN1 && me->IN2;
}

/**
<h2>NOT</h2>
<p>OUT is the inverse of IN.</p>
<ul>
<li>input IN (BOOL)</li>
<li>output OUT (BOOL)</li>
</ul>
*/
void NOT_Execute(struct NOT *me)
{
    me->OUT = !me->IN;
}
